namespace Core
{
    public static class CoreDebugHacks
    {
        /// <summary>
        /// Whether failed asserts throw. Off: an exception from an assert during DataTables
        /// initialization would break the failure handling there.
        /// </summary>
        public static bool assertRaisesException = false;
    }
}
