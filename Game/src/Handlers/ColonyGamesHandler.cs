/*
 * Reads colony game entries from a mod file into LstColonyGame, finds an entry by its number, and
 * sends each entry to the lstColonyGames interface list. Load has to run first, or the other two
 * methods find an empty list. Load appends and never clears, so calling it twice duplicates every
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Game.BO;
using Game.General;

namespace Game.Handlers
{
    [Serializable]
    public class ColonyGamesHandler
    {
        public List<ColonyGameBO> LstColonyGame = new List<ColonyGameBO>();

        public void Load(string gamePath, string modFile)
        {
            XmlDocument doc = Helper.LoadModFile(gamePath, modFile);

            if (doc.DocumentElement != null)
            {
                // The XPath is absolute, so it only matches colonygame elements under a
                // colonygames element under a root named op3Dmodfile.
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("/op3Dmodfile/colonygames/colonygame");
                if (nodes != null)
                    foreach (XmlNode node in nodes)
                    {
                        var cgame = new ColonyGameBO();
                        // The filename, nr and name attributes must all be present, because a
                        // missing one makes the indexer return null and .Value throws. The nr
                        // value must also parse as an int.
                        cgame.FileName = node.Attributes["filename"].Value;
                        cgame.Nr = int.Parse(node.Attributes["nr"].Value);
                        cgame.ColonyGameName = node.Attributes["name"].Value;
                        LstColonyGame.Add(cgame);
                    }
            }
        }

        /// <summary>
        /// The colony game with that number, or null.
        /// </summary>
        public ColonyGameBO GetColonyGameByNr(int nr)
        {
            // Linear scan, so if numbers repeat, the first entry loaded wins.
            for (int i = 0; i < LstColonyGame.Count; i++)
            {
                if (LstColonyGame[i].Nr == nr)
                {
                    return LstColonyGame[i];
                }
            }
            return null;
        }

        public void AddColonyGamesToInterface()
        {
            // A single EventBO is reused, and every field is rewritten on each pass before it is
            // sent.
            var e = new EventBO();
            for (int i = 0; i < LstColonyGame.Count; i++)
            {
                e.Command = "AddTo";
                e.Parameter1 = "list";
                e.Parameter2 = "lstColonyGames";
                // For example, a game named "Alpha" with Nr 3 is sent as AddTo, list,
                // lstColonyGames, "Alpha", "3".
                e.Parameter3 = LstColonyGame[i].ColonyGameName;
                e.Parameter4 = LstColonyGame[i].Nr.ToString();
                GISS.DoAddToCommand(e);
            }
        }
    }
}
