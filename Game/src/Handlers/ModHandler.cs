using System;

namespace Game.Handlers
{
    /// <summary>
    /// The handlers of what a mod file holds: tutorials, campaigns and colony games.
    /// </summary>
    [Serializable]
    public class ModHandler
    {
        private TutorialHandler _tutorialHandler = new TutorialHandler();
        private CampaignHandler _campaignHandler = new CampaignHandler();
        private ColonyGamesHandler _colonyGamesHandler = new ColonyGamesHandler();

        public TutorialHandler TutorialHandler { get { return _tutorialHandler; } }
        public CampaignHandler CampaignHandler { get { return _campaignHandler; } }
        public ColonyGamesHandler ColonyGamesHandler { get { return _colonyGamesHandler; } }
    }
}
