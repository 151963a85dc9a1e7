using System;

namespace Game.BO
{
    /// <summary>
    /// One tutorial entry read from the mod file; FileName is its map.
    /// </summary>
    [Serializable]
    public class TutorialBO
    {
        private string _tutorialName;
        private string _fileName;
        private int _nr;

        public string TutorialName { get { return _tutorialName; } set { _tutorialName = value; } }
        public string FileName { get { return _fileName; } set { _fileName = value; } }
        public int Nr { get { return _nr; } set { _nr = value; } }
    }
}
