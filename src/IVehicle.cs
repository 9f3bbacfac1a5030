/// <summary>
/// Something that sums steering forces for a movement manager.
/// </summary>
public interface IVehicle<T>
{
	T myManager { get; }
}
