/*
 * A serializable record of one colony game: a display name, a file name and a number.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class ColonyGameBO
    {
        private string _colonyGameName;
        private string _fileName;
        private int _nr;

        public string ColonyGameName
        {
            get { return _colonyGameName; }
            set { _colonyGameName = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// ColonyGamesHandler matches on this number to look a game up.
        /// </summary>
        public int Nr
        {
            get { return _nr; }
            set { _nr = value; }
        }
    }
}
