// Console player: the scene loader (stands in for Unity's built scenes). Each scene's builder lives in its own file
// stubs/Player/Scene<N><Name>.cs as `partial class Scenes { static partial void BuildXxx() {...} }`.
namespace PishtiPlayer
{
	public static partial class Scenes
	{
		public static void Build(int n)
		{
			switch (n)
			{
				case 0: BuildMainMenu(); break;
				case 1: BuildSingleSetup(); break;
				case 2: BuildOnlineMenu(); break;
				case 3: BuildScoreTable(); break;
				case 4: BuildSettings(); break;
				case 5: BuildSingleGame(); break;
				case 6: BuildLogin(); break;
				case 7: BuildProfile(); break;
				case 8: BuildCreateRoom(); break;
				case 9: BuildLobby(); break;
				case 10: BuildOnlineGame(); break;
				case 11: BuildPasswordChange(); break;
				case 12: BuildPasswordReminder(); break;
				case 13: BuildCreateUser(); break;
			}
		}

		static partial void BuildMainMenu();
		static partial void BuildSingleSetup();
		static partial void BuildOnlineMenu();
		static partial void BuildScoreTable();
		static partial void BuildSettings();
		static partial void BuildSingleGame();
		static partial void BuildLogin();
		static partial void BuildProfile();
		static partial void BuildCreateRoom();
		static partial void BuildLobby();
		static partial void BuildOnlineGame();
		static partial void BuildPasswordChange();
		static partial void BuildPasswordReminder();
		static partial void BuildCreateUser();
	}
}
