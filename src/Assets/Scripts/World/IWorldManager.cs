/// <summary>
/// Sets up and activates a world, reports readiness, and sets tiles, trees, water and cube map.
/// </summary>
public interface IWorldManager
{
    void Setup(Style pStyle);

    void Activate();

    bool IsReady();

    void SetNoDataTile();

    void SetTree();

    void SetWater();

    void SetCubeMap();
}
