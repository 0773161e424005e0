using System;
using UnityEngine;

// Does the Unity player's part: starts the application, then tells what it set up. Run it from src/.
public static class Program
{
    public static void Main()
    {
        new GameObject("Application").AddComponent<KomuraApplication>();

        foreach (IModule lModule in BaseApplication.GetInstance().GetModules())
        {
            Console.WriteLine("Module : " + lModule.GetType().Name);
        }
        Console.WriteLine("Noeuds chargés : " + DataManager.GetInstance().GetAllNode().Count);
    }
}
