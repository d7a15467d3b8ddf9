using static SceneKit;

public static partial class Scenes
{
    static void Combat()
    {
        Common();
    }
}
