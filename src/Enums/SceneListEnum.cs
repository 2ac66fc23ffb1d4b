/*
 * Scenes that can be selected, with NONE last.
 */
namespace Enums
{
    public enum SceneListEnum
    {
        COUCH,
        DISPENSER,
        MUSEUM,
        RITUAL,
        NONE,
    }
}
