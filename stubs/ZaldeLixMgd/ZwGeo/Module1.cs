// Stand-in for the CAD host's native map module behind ZwGeoManaged (its module-level functions): keeps the state that the host sets.
namespace ZwGeoManaged
{
    public static partial class Module1
    {
        // What the host reports: current space, view direction, debug switch, partial-query count.
        public static bool ModelSpace = true;
        public static bool TopDownView = true;
        public static bool DebugMode;
        public static int PartialQueryCount;
        // What the host was told: watermark visibility and how many times all maps were refreshed.
        public static bool TiandituWaterMarkVisible = true;
        public static int MapRefreshCount;

        public static bool no()
        {
            return ModelSpace;
        }

        public static bool nn()
        {
            return TopDownView;
        }

        public static bool IsZwMapDebugMode()
        {
            return DebugMode;
        }

        public static int GetCounter()
        {
            return PartialQueryCount;
        }

        public static void SetTiandituWaterMarkVisible(bool visible)
        {
            TiandituWaterMarkVisible = visible;
        }

        public static void RefreshAllMaps()
        {
            MapRefreshCount++;
        }
    }
}
