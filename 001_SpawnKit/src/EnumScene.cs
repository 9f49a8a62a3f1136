/*
 * Scene names: Application.LoadLevel and SceneManager take EnumScene.X.ToString().
 */
public enum EnumScene
{
	Loading,
	Menu,
	CreateCar,
	Mission,
	Racing,
}
