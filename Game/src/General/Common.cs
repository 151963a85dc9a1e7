namespace Game.General
{
    public static class Common
    {
        /// <summary>
        /// The edge of one map cell in world units.
        /// </summary>
        public static float GridSize()
        {
            return 10.0f;
        }
    }
}
