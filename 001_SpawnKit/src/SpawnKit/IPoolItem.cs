/*
 * Pooled objects implement SetActiveCore to switch themselves on or off.
 */
namespace SpawnKit{
	//池子里的物件
	public interface IPoolItem{
		void SetActiveCore(bool value);
	}
}
