/*
 * Three serializable flags for the game's state: whether a game runs, whether it is paused and
 * whether the main menu shows; each starts false.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class GameStateBO
    {
        private bool _gameIsRunning;
        private bool _gamePaused;
        private bool _showMainMenu;

        public bool GameIsRunning { get { return _gameIsRunning; } set { _gameIsRunning = value; } }
        public bool GamePaused { get { return _gamePaused; } set { _gamePaused = value; } }
        public bool ShowMainMenu { get { return _showMainMenu; } set { _showMainMenu = value; } }
    }
}
