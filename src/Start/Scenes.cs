/*
 * The project's start: registers with the engine stand-in every scene the code loads and every
 * view it instantiates, which Unity would load from the editor's scenes, Resources and asset
 * bundles. A host (the Player, a test) calls Scenes.Register() once (again after EngineHost.Reset),
 * then loads a start scene: MobileStart ("MobileStartPoint") or WebStart ("WebStartPoint").
 */
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string MobileStart = "MobileStartPoint";
    public const string WebStart = "WebStartPoint";

    public static void Register()
    {
        PopupViews.Register();
        MobileViews.RegisterItems();
        WebViews.RegisterItems();
        SlotViews.RegisterItems();

        SceneManager.RegisterScene(MobileStart, MobileViews.BuildStartPoint);
        SceneManager.RegisterScene("MobileMainMenu", MobileViews.BuildMainMenu);
        SceneManager.RegisterScene(WebStart, WebViews.BuildStartPoint);
        SceneManager.RegisterScene("MainMenu", WebViews.BuildMainMenu);
    }
}
