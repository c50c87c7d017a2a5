/*
 * Holds the constant identity strings that the BepInPlugin attribute on Plugin reads.
 */
namespace SquishPlugin;

public static class PluginInfo
{
    public const string PLUGIN_GUID = "SquishPlugin";
    public const string PLUGIN_NAME = "SquishPlugin";
    public const string PLUGIN_VERSION = "1.0.0";

}
