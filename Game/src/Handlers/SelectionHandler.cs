/*
 * Tracks unit selection from the mouse over a TV3D scene. While the left button is held, a
 * screen-space drag box grows from the press point, and a press over a colliding mesh also selects
 * that mesh by its name prefix. On release after a drag, units whose projected positions lie
 * strictly inside the box join the selection, and the box resets to (0,0). Selection is kept as
 * integer unit ids taken from mesh tags. Render draws the box's four edges from the stored
 * corners.
 */
using System;
using System.Collections.Generic;
using MTV3D65;
using System.Xml.Serialization;

namespace Game.Handlers
{
    [Serializable()]
    public class SelectionHandler
    {
        // Drag Select / Band Select, LMB with Box
        private TV_2DVECTOR _boxSelectStart;
        private TV_2DVECTOR _boxSelectEnd;
        private bool _boxSelection;
        private List<int> _selectedUnitsList = new List<int>();
        private List<int> _selectedStructureList = new List<int>();

        public SelectionHandler()
        {
            _boxSelectStart = new TV_2DVECTOR();
            _boxSelectEnd = new TV_2DVECTOR();
        }

        public void Update(InputHandler inputHandler, UnitHandler unitHandler, StructureHandler structureHandler, TVScreen2DImmediate screen2DImmediate)
        {
            //Mouse select
            if (inputHandler.B1)
            {
                // On the first frame of a press, both corners are set to the cursor, so the box
                // starts as a point. Later frames with the button still held move only the end
                // corner.
                if (_boxSelection)
                {
                    _boxSelectEnd = new TV_2DVECTOR(inputHandler.MX, inputHandler.MY);
                }
                else
                {
                    _boxSelectStart = new TV_2DVECTOR(inputHandler.MX, inputHandler.MY);
                    _boxSelectEnd = new TV_2DVECTOR(inputHandler.MX, inputHandler.MY);
                    _boxSelection = true;
                }

                // SingleSelection clears the previous unit selection first, so a click on a mesh
                // replaces the selection rather than adding to it.
                if (inputHandler.CollResMesh.IsCollision())
                {
                    SingleSelection(inputHandler, unitHandler, structureHandler);
                    inputHandler.B1Pressed = true;
                }
            }
            else
            {
                // On release, units inside the box are added to the current selection without
                // clearing it. SelectUnit(TVMesh) skips ids that are already present.
                if (_boxSelection)
                {
                    for (int i = 0; i < unitHandler.UnitList.Count; i++)
                        if (InsideSelectionBox(unitHandler.UnitList[i].Model.GetPosition(), screen2DImmediate))
                            SelectUnit(unitHandler.UnitList[i].Model);
                    _boxSelectStart = new TV_2DVECTOR(0, 0);
                    _boxSelectEnd = new TV_2DVECTOR(0, 0);
                    _boxSelection = false;
                }
            }
        }

        public void Render(TVScreen2DImmediate screen2DImmediate)
        {
            //Box Select BordorRender
            screen2DImmediate.Draw_Line(_boxSelectStart.x, _boxSelectStart.y, _boxSelectStart.x, _boxSelectEnd.y, BO.ColorCollection.LightGreen);
            screen2DImmediate.Draw_Line(_boxSelectStart.x, _boxSelectStart.y, _boxSelectEnd.x, _boxSelectStart.y, BO.ColorCollection.LightGreen);
            screen2DImmediate.Draw_Line(_boxSelectStart.x, _boxSelectEnd.y, _boxSelectEnd.x, _boxSelectEnd.y, BO.ColorCollection.LightGreen);
            screen2DImmediate.Draw_Line(_boxSelectEnd.x, _boxSelectStart.y, _boxSelectEnd.x, _boxSelectEnd.y, BO.ColorCollection.LightGreen);
        }

        public void SingleSelection(InputHandler inputHandler, UnitHandler unitHandler, StructureHandler structureHandler)
        {
            ClearUnitSelection(unitHandler);

            TVMesh selected;
            string name;

            //We take the top most mesh, meaning, the one closest to the screen
            selected = inputHandler.CollResMesh.GetCollisionMesh();
            name = selected.GetMeshName();

            // The text before the first colon in the mesh name picks the kind. A name with no
            // colon makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            if (name.Substring(0, name.IndexOf(":")) == "Structure")
            {
            }
            else if (name.Substring(0, name.IndexOf(":")) == "Unit")
            {
                SelectUnit(selected);
            }
        }

        public void ClearUnitSelection(UnitHandler unitHandler)
        {
            //Loop trough all units that are selected and turn their selection box off.
            for (int i = 0; i < _selectedUnitsList.Count; i++)
            {
                // Stored ids are used minus one as indices into UnitList, so they are treated as
                // one-based positions. For example, id 3 hides the bounding box of UnitList[2].
                unitHandler.UnitList[_selectedUnitsList[i] - 1].Model.ShowBoundingBox(false);
            }
            _selectedUnitsList.Clear();
        }

        public void DeselectUnit(int id)
        {
            // List.Remove deletes only the first matching id and does nothing if the id is absent.
            // The unit's bounding box is left as it was.
            _selectedUnitsList.Remove(id);

        }

        public void DeselectUnit(List<int> ids)
        {
            for (int i = 0; i < ids.Count; i++)
                DeselectUnit(ids[i]);
        }

        public void SelectUnit(int id)
        {
            // Unlike the mesh overload, this one adds the id without a duplicate check and does
            // not show a bounding box.
            _selectedUnitsList.Add(id);
        }

        public void SelectUnit(TVMesh selected)
        {
            // The mesh tag holds the unit id as decimal text; int.Parse throws FormatException if
            // it is not. A unit already selected is not added twice.
            int id = int.Parse(selected.GetTag());
            if (!_selectedUnitsList.Contains(id))
                _selectedUnitsList.Add(id);
            selected.ShowBoundingBox(true, BO.ColorCollection.White);
        }

        public void SelectUnit(List<int> ids)
        {
            for (int i = 0; i < ids.Count; i++)
                SelectUnit(ids[i]);
        }

        public bool InsideSelectionBox(TV_3DVECTOR vec, TVScreen2DImmediate screen2DImmediate)
        {
            float x = 0;
            float y = 0;
            TV_2DVECTOR boxMin;
            TV_2DVECTOR boxMax;


            // The corners are ordered per axis so that a drag in any direction yields min and max.
            // For example, start (200,50) and end (100,150) give x 100..200 and y 50..150.
            if (_boxSelectStart.x < _boxSelectEnd.x)
            {
                boxMin.x = _boxSelectStart.x;
                boxMax.x = _boxSelectEnd.x;
            }
            else
            {
                boxMax.x = _boxSelectStart.x;
                boxMin.x = _boxSelectEnd.x;
            }
            if (_boxSelectStart.y < _boxSelectEnd.y)
            {
                boxMin.y = _boxSelectStart.y;
                boxMax.y = _boxSelectEnd.y;
            }
            else
            {
                boxMax.y = _boxSelectStart.y;
                boxMin.y = _boxSelectEnd.y;
            }

            // The 3D position is projected to screen coordinates. The checks are strict, so a
            // point exactly on an edge is outside, and so is every point when the box has zero
            // width or height.
            screen2DImmediate.Math_3DPointTo2D(vec, ref x, ref y);
            if (x > boxMin.x)
                if (x < boxMax.x)
                    if (y > boxMin.y)
                        if (y < boxMax.y)
                            return true;
            return false;
        }

        public List<int> SelectedUnitList { get { return _selectedUnitsList; } set { _selectedUnitsList = value; } }
        public List<int> SelectedStructureList { get { return _selectedStructureList; } set { _selectedStructureList = value; } }
        public TV_2DVECTOR BoxSelectEnd { get { return _boxSelectEnd; } set { _boxSelectEnd = value; } }
        public TV_2DVECTOR BoxSelectStart { get { return _boxSelectStart; } set { _boxSelectStart = value; } }
    }
}
