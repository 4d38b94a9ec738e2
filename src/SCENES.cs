
/// <summary>
/// Scene numbers compared with GameManager.Scene.
/// </summary>
public static class SCENES
{
	public const int INTRO = 0;
}
