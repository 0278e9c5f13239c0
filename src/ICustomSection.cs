/// <summary>
/// Contract for a section that draws itself given a GameIO.
/// </summary>
public interface ICustomSection
{
    void Draw(GameIO game);
}
