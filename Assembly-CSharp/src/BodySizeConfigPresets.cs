/*
 * Builds a new list of sixteen built-in presets on every call: eight Female entries from 150 to
 * 185 and eight Male entries from 160 to 195, in steps of 5. Because fresh objects are allocated
 * each time, a caller can change the returned list or its configs without affecting later calls.
 */
using System.Collections.Generic;

public static class BodySizeConfigPresets
{
    public static List<BodySizeConfig> Get()
    {
        var BodySizeConfigs = new List<BodySizeConfig>();
        // Every preset passes false as its second argument, followed by seven float values in the
        // order the BodySizeConfig constructor defines.
        BodySizeConfigs.Add(new BodySizeConfig("Female150", false, 16.82f, 8.19f, 46.49f, 25.86f, 25.7f, 18.59f, 14.5f));
        BodySizeConfigs.Add(new BodySizeConfig("Female155", false, 17.39f, 8.46f, 48.04f, 26.3f, 26.07f, 18.86f, 15f));
        BodySizeConfigs.Add(new BodySizeConfig("Female160", false, 18.01f, 8.77f, 49.5f, 26.98f, 26.74f, 19.35f, 16f));
        BodySizeConfigs.Add(new BodySizeConfig("Female165", false, 18.51f, 9.01f, 51.14f, 28f, 28.1f, 20.33f, 16.5f));
        BodySizeConfigs.Add(new BodySizeConfig("Female170", false, 19.07f, 9.28f, 52.69f, 28.62f, 28.57f, 20.67f, 17f));
        BodySizeConfigs.Add(new BodySizeConfig("Female175", false, 19.63f, 9.55f, 54.24f, 29.4f, 29.29f, 21.19f, 17.84f));
        BodySizeConfigs.Add(new BodySizeConfig("Female180", false, 20.19f, 9.83f, 55.79f, 30.02f, 29.82f, 21.57f, 18.17f));
        BodySizeConfigs.Add(new BodySizeConfig("Female185", false, 20.75f, 10.1f, 57.34f, 31.2f, 30.71f, 20.21f, 18.7f));
        BodySizeConfigs.Add(new BodySizeConfig("Male160", false, 17.95f, 8.74f, 49.59f, 28.02f, 28.01f, 20.33f, 17.5f));
        BodySizeConfigs.Add(new BodySizeConfig("Male165", false, 18.51f, 9.01f, 51.14f, 29.44f, 29.9f, 21.63f, 17f));
        BodySizeConfigs.Add(new BodySizeConfig("Male170", false, 19.07f, 9.28f, 52.69f, 29.14f, 28.32f, 20.49f, 18f));
        BodySizeConfigs.Add(new BodySizeConfig("Male175", false, 19.63f, 9.56f, 54.24f, 31.6f, 31.32f, 22.66f, 18.5f));
        BodySizeConfigs.Add(new BodySizeConfig("Male180", false, 20.19f, 9.83f, 55.79f, 32.84f, 32.15f, 23.26f, 19f));
        BodySizeConfigs.Add(new BodySizeConfig("Male185", false, 20.75f, 10.1f, 57.34f, 33.16f, 32.85f, 23.77f, 20f));
        BodySizeConfigs.Add(new BodySizeConfig("Male190", false, 21.31f, 10.37f, 58.89f, 34.86f, 34.39f, 24.88f, 20f));
        BodySizeConfigs.Add(new BodySizeConfig("Male195", false, 21.87f, 10.65f, 60.44f, 35.58f, 34.84f, 25.21f, 20f));
        // The list order gives each preset its index: all Female entries first, then all Male
        // entries, each group in ascending order.
        return BodySizeConfigs;
    }
}
