/*
 * Reads the tutorial entries from a mod file and hands them to the interface. Load appends one
 * entry per tutorial element, with its file name, number and name. AddTutorialsToInterface sends
 * each entry to GISS as an AddTo command, so Load must run first or nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Game.BO;
using Game.General;

namespace Game.Handlers
{
    [Serializable]
    public class TutorialHandler
    {
        public List<TutorialBO> LstTutorials = new List<TutorialBO>();

        public void Load(string gamePath, string modFile)
        {
            foreach (XmlNode node in Helper.LoadModFile(gamePath, modFile).DocumentElement.SelectNodes("/op3Dmodfile/tutorials/tutorial"))
            {
                TutorialBO tutorial = new TutorialBO();
                // A missing attribute throws on .Value, and a non-integer nr throws in int.Parse.
                // Either way, the tutorials read so far stay in the list.
                tutorial.FileName = node.Attributes["filename"].Value;
                tutorial.Nr = int.Parse(node.Attributes["nr"].Value);
                tutorial.TutorialName = node.Attributes["name"].Value;
                LstTutorials.Add(tutorial);
            }
        }

        /// <summary>
        /// Adds each tutorial to the tutorial list, with its map file as the item's value.
        /// </summary>
        public void AddTutorialsToInterface()
        {
            for (int i = 0; i < LstTutorials.Count; i++)
            {
                EventBO e = new EventBO();
                e.Command = "AddTo";
                e.Parameter1 = "list";
                e.Parameter2 = "lstTutorials";
                e.Parameter3 = LstTutorials[i].TutorialName;
                e.Parameter4 = LstTutorials[i].FileName;
                GISS.DoAddToCommand(e);
            }
        }
    }
}
