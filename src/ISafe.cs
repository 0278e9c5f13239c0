/// <summary>
/// Generic contract with a single Get method returning a T.
/// </summary>
public interface ISafe<T>
{
    T Get();
}
