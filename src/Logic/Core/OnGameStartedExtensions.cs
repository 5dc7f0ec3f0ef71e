namespace Logic.Core
{
    public static class OnGameStartedExtensions
    {
        // Raises the delegate when anyone listens; a null delegate is a no-op.
        public static void SafeInvoke(this OnGameStarted handler, bool isNewPlayer)
        {
            if (handler != null)
            {
                handler(isNewPlayer);
            }
        }
    }
}
