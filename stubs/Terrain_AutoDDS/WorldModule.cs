// Stand-in for the terrain streaming renderer (Terrain_AutoDDS), which is not to be had here: a world
// manager with its coordinate system and the viewer it is given, ready once set up, drawing nothing.
using UnityEngine;

namespace Terrain_AutoDDS
{
    public class WorldModule : WorldManager_Test
    {
        public Transform viewer;
    }
}
