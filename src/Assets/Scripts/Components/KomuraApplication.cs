using System.Collections;
using UnityEngine;

// The default template's application
public class KomuraApplication : BaseApplication
{
    protected override void InitApp()
    {
        MainCanvas = new GameObject("MainCanvas").AddComponent<Canvas>();
        MenuMgr = new GameObject("MenuManager").AddComponent<MenuManager>();
    }

    protected override IEnumerator StartApp()
    {
        // Waiting one frame so that every module's Start has run
        yield return null;
    }

    public override void UpdateLanguage()
    {
        foreach (IModule lModule in mAllModules)
        {
            lModule.UpdateLanguage();
        }
    }
}
