/// <summary>
/// Save data that can merge with another copy of itself, e.g. local with cloud.
/// </summary>
public interface IMergeable<T>
{
	// _bResolved is set when the merged data differs from _other.
	T mergeData(T _other, ref bool _bResolved);
	T getDefaultData();
}
