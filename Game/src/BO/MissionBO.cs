/*
 * Holds a mission's name, file name, number, briefing text and image, plus an ordered list of
 * objectives. LoadObjectives appends one objective per XML node, and
 * AddMissionObjectivesToInterface then sends those names to interface list 12130 through GISS:
 * first a Clear command, then one AddTo per objective in list order. GetVariableByName reads the
 * same fields by lowercase key.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Game.BO
{
    [Serializable]
    public class MissionBO
    {
        #region private variables
        private string _missionName;
        private string _fileName;
        private int _nr;
        private string _briefingDescription;
        private string _briefingImage;
        #endregion

        #region method
        public void AddMissionObjectivesToInterface()
        {

            ////Clear old objectives
            EventBO listEvent = new EventBO();
            // Same Parameter1 and Parameter2 as the AddTo commands below, so the clear and the
            // additions address one list.
            listEvent.Command = "Clear";
            listEvent.Parameter1 = "list";
            listEvent.Parameter2 = "12130";
            GISS.DoClearCommand(listEvent);

            for (int i = 0; i < this.LstObjectives.Count; i++)
            {
                // listEvent is reused, so each field is rewritten on every pass, and Parameter3
                // carries the current objective name.
                listEvent.Command = "AddTo";
                listEvent.Parameter1 = "list";
                listEvent.Parameter2 = "12130";
                listEvent.Parameter3 = this.LstObjectives[i].Name;
                GISS.DoAddToCommand(listEvent);
            }
        }

        /// <summary>
        /// Each node needs a name attribute: if it is missing, Attributes["name"] is null and
        /// reading Value throws NullReferenceException. The list is not cleared first, so calling
        /// this twice adds every objective again.
        /// </summary>
        public void LoadObjectives(XmlNodeList xmlNodeMission)
        {
            MissionObjectiveBO missionObjective;
            foreach (XmlNode xmlNodeObjective in xmlNodeMission)
            {
                missionObjective = new MissionObjectiveBO();
                missionObjective.Name = xmlNodeObjective.Attributes["name"].Value;
                this.LstObjectives.Add(missionObjective);
            }
        }

        /// <summary>
        /// Keys match exactly and are case-sensitive, so "MissionName" falls through to "not
        /// found"; nr is converted with ToString, and unset string fields come back as null.
        /// </summary>
        public string GetVariableByName(string name)
        {
            switch (name)
            {
                case "missionname":
                    return this._missionName;
                case "filename":
                    return this._fileName;
                case "nr":
                    return this._nr.ToString();
                case "briefingdescription":
                    return this._briefingDescription;
                case "briefingimage":
                    return this._briefingImage;
            }
            return "not found";
        }
        #endregion

        #region properties
        public string BriefingImage
        {
            get { return _briefingImage; }
            set { _briefingImage = value; }
        }


        public string BriefingDescription
        {
            get { return _briefingDescription; }
            set { _briefingDescription = value; }
        }

        public int Nr
        {
            get { return _nr; }
            set { _nr = value; }
        }


        public string MissionName
        {
            get { return _missionName; }
            set { _missionName = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        #endregion

        #region fields
        /// <summary>
        /// Starts empty, not null; its order is the order in which objectives are added to the
        /// interface list.
        /// </summary>
        public List<MissionObjectiveBO> LstObjectives = new List<MissionObjectiveBO>();
        #endregion

        #region constructor
        #endregion
    }
}
