/*
 * Track items spawn as coroutines given a new length and till length.
 */
namespace SpawnKit{
	//在赛道上生成物件
	public interface ISpawnItem{
		System.Collections.IEnumerator Spawn(int newLen, float tillLen);
	}
}
