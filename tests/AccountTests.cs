/*
 * Drives the account screens, the score table and the main menu's leaders with scripted commands,
 * and checks what they show against a local web service. Each test seeds the service directly
 * through Api and stores a UserId where it needs a logged-in player. It then boots the game with
 * Runner.Boot and issues click, type, wait and key commands through Do. Game requests reach the
 * service because the constructor points http_proxy at its port, and answers arrive
 * asynchronously, so checks that depend on them poll with Until. Scene numbers are the screens the
 * tests expect: 0 the main menu, 1 the single-game setup, 6 the login, 7 the profile and 13
 * account creation.
 */
using System;
using System.Linq;
using System.Net.Http;
using PishtiPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Accounts and score tables (and the main menu's leaders), driven through the console player's commands
// against the web service stand-in started here on a loopback port.
public class AccountTests : PlayerTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own service, which Dispose
	/// stops after the base cleanup.
	/// </summary>
	readonly WebService web = WebService.Start(0);

	/// <summary>
	/// The WWW stub reads http_proxy each time a request is created and sends the request through
	/// that proxy, so every game request, whatever host its URL names, reaches this service.
	/// </summary>
	public AccountTests() => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + web.Port);

	public override void Dispose()
	{
		base.Dispose();
		web.Dispose();
	}

	/// <summary>Sets up the service's data as other players' games would (not through the screens under test).</summary>
	string Api(string path)
	{
		// UseProxy = false keeps this setup client off the http_proxy set in the constructor, so
		// it talks to the service's port directly.
		using var c = new HttpClient(new HttpClientHandler { UseProxy = false });
		// The path is pasted into the URL as given, so callers percent-encode reserved characters
		// themselves, as in getuser/a%3Fb/p%231/1.
		return c.GetStringAsync("http://127.0.0.1:" + web.Port + "/Pisti/api/" + path).Result;
	}

	/// <summary>
	/// The rows the tests expect come to ten per winLose point plus pisti: winLose 1 with pisti 4
	/// gives 14, and winLose -1 with pisti 0 gives -10; mode 1 is shown as offline and mode 2 as
	/// online.
	/// </summary>
	void Score(string id, string name, int system, int winLose, int pisti, int mode) =>
		Api("updatescore/" + id + "/" + name + "/en/0/3/" + winLose + "/" + pisti + "/0/0/Computer/" + system + "/5.2.1.2/" + mode);

	static string Msg() => Txt("MessageText");

	/// <summary>
	/// Sprites compare by reference; the Resources stub caches each sheet and hands out the same
	/// Sprite objects, so a sprite loaded from the same sheet index elsewhere is the same
	/// reference.
	/// </summary>
	static Sprite Pic(string name) => Get<Image>(name).sprite;

	/// <summary>Main menu, single-game setup, then its user button (login, or the profile for a short id).</summary>
	static void ToAccount(int expect)
	{
		Runner.Boot();
		Do("click SingleGameButton", "wait 0.1", "click UserButton", "wait 0.1");
		Assert.Equal(expect, Scene);
	}

	static void LoggedIn(string id)
	{
		// Tests that store a UserId this way expect the user button to open the profile, scene 7;
		// without it they expect the login, scene 6.
		PlayerPrefs.SetString("UserId", id);
		PlayerPrefs.Save();
	}

	[Fact]
	public void CreateUserMakesTheAccountAndOpensTheProfile()
	{
		ToAccount(6);
		// The spaces are typed on purpose: the checks below expect each space to arrive as an
		// underscore, both in the shown id and in what the service stores (ali_veli, pw_1,
		// pet_name).
		Do("click CreateButton", "wait 0.1", "type UserIdInputField ali veli", "type PasswordInputField pw 1",
			"type QuestionInputField pet name", "type AnswerInputField rex", "click AvatarButton3");
		Assert.Equal(Gamer.SpriteSec(3), Pic("Avatar"));
		Do("click CreateButton");
		Until(() => Txt("UserIdText") == "ali_veli" && Pic("AvatarImage") == Gamer.SpriteSec(3));
		Assert.NotNull(Get<UserUpdate>("ProfilePanel"));
		Until(() => Txt("OfflineText") == "0 (offline)");
		Assert.Equal("ali_veli", PlayerPrefs.GetString("UserId"));
		// Reads back what was stored: the question with its underscore, and id ali_veli with
		// password pw_1, for which an empty message is expected.
		Assert.Equal("\"pet_name\"", Api("selectquestion/ali_veli"));
		Assert.Contains("\"message\":\"\"", Api("getuser/ali_veli/pw_1/1"));
	}

	[Fact]
	public void LoginStoresTheUserAndReturns()
	{
		// createuser's fourth segment sets the avatar, and 4 is what the login must carry into
		// Settings and PlayerPrefs.
		Api("createuser/bob/pw1/dev/4/0/email/q/a");
		ToAccount(6);
		Do("type UserIdInputField bob", "type PasswordInputField pw1", "click LoginButton");
		Until(() => Scene == 1 && Get<CreateSingleGame>() != null);
		Assert.Equal(("bob", 4), (GameManager.Settings.UserId, GameManager.Settings.Avatar));
		Assert.Equal(("bob", 4), (PlayerPrefs.GetString("UserId"), PlayerPrefs.GetInt("Avatar")));
	}

	[Fact]
	public void ProfileShowsScoresAndRatingsAndKeepsANewAvatar()
	{
		Api("createuser/bob/pw1/dev/2/0/email/q/a");
		Score("bob", "Bob", 1, 1, 4, 1);    // offline 14
		Score("cem", "Cem", 1, 1, 9, 1);    // offline 19: bob is second
		Score("bob", "Bob", 1, 1, 0, 2);    // online 10: bob is first
		LoggedIn("bob");
		ToAccount(7);
		Until(() => !string.IsNullOrEmpty(Txt("OnlineSiralamaText")));
		Assert.Equal(("bob", "14 (offline)", "10 (online)"), (Txt("UserIdText"), Txt("OfflineText"), Txt("OnlineText")));
		// Bob ranks 2 on each of the three offline boards because cem's 19 is above his 14; he
		// ranks 1 online, where his 10 is the only score.
		Assert.Equal(L("Rating3") + " : 2", Txt("GunlukText"));
		Assert.Equal(L("Rating2") + " : 2", Txt("AylikText"));
		Assert.Equal(L("Rating1") + " : 2", Txt("YillikText"));
		Assert.Equal(L("Rating4") + " : 1", Txt("OnlineSiralamaText"));
		Assert.Equal(Gamer.SpriteSec(2), Pic("AvatarImage"));

		// Leaving the profile with Back is expected to save the new avatar both to the service and
		// to PlayerPrefs.
		Do("click AvatarButton7", "click BackButton");
		Until(() => Scene == 1 && Get<CreateSingleGame>() != null);
		Assert.Contains("\"Avatar\":7", Api("getuser/bob/xxx/2"));
		Assert.Equal(7, PlayerPrefs.GetInt("Avatar"));

		Do("click UserButton");
		Until(() => !string.IsNullOrEmpty(Txt("OnlineSiralamaText")));
		Assert.Equal(Gamer.SpriteSec(7), Pic("AvatarImage"));
		Do("click SifreButton", "wait 0.1");
		Assert.NotNull(Get<PasswordChange>("PasswordPanel"));
		// After Cancel on the password panel, the user button is expected to open the login panel,
		// not the profile.
		Do("click CancelButton", "wait 0.1", "click UserButton", "wait 0.1");
		Assert.NotNull(Get<Login>("LoginPanel"));
	}

	[Fact]
	public void PasswordChangeTakesTheNewPassword()
	{
		Api("createuser/bob/old/dev/0/0/email/q/a");
		LoggedIn("bob");
		ToAccount(7);
		Do("click SifreButton", "wait 0.1");
		Assert.Equal("bob", Txt("UserIdText"));
		Do("type PasswordInputField old", "type NewPassword new", "click UpdateButton");
		Until(() => Scene == 7 && Get<UserUpdate>() != null);
		// The id is not typed again, because the login is expected to come up already holding bob,
		// so only the new password decides the outcome.
		Do("click UserButton", "wait 0.1", "type PasswordInputField new", "click LoginButton");
		Until(() => Scene == 1 && Get<CreateSingleGame>() != null);
	}

	[Fact]
	public void HoldingEscapeOnTheProfileGoesBackOneScreen()
	{
		Api("createuser/bob/pw1/dev/2/0/email/q/a");
		LoggedIn("bob");
		ToAccount(7);
		Until(() => Pic("AvatarImage") == Gamer.SpriteSec(2));
		Do("click AvatarButton7");
		// The key stays down until the new avatar is saved and the setup screen is up, and one frame more.
		Until(() => { Do("key Escape"); return Scene != 7; });
		// The scene is expected to be 1, not 0: GetKeyDown is true only in the frame the key goes
		// down, so holding Escape must move back just one screen.
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void ReservedCharactersReachTheServerAsTyped()
	{
		ToAccount(6);
		// Each of these characters would end a path segment or start a query or fragment if sent
		// unescaped; the profile showing a?b with no message shows that the create request arrived
		// intact.
		Do("click CreateButton", "wait 0.1", "type UserIdInputField a?b", "type PasswordInputField p#1",
			"type QuestionInputField q%", "type AnswerInputField r?x", "click CreateButton");
		Until(() => Txt("OfflineText") == "0 (offline)");
		Assert.Equal(("a?b", ""), (Txt("UserIdText"), Msg()));
		Assert.Contains("\"message\":\"\"", Api("getuser/a%3Fb/p%231/1"));
		Do("click SifreButton", "wait 0.1", "type PasswordInputField p#1", "type NewPassword n/2", "click UpdateButton");
		Until(() => Scene == 7 && Get<UserUpdate>() != null);
		// n/2? differs from the new password only by the ?, so the wrong-password message shows
		// that the ? was sent and not cut off.
		Do("click UserButton", "wait 0.1", "type PasswordInputField n/2?", "click LoginButton");
		Until(() => Msg() == L("LoginUserMessage6"));
		Do("click ForgotButton", "wait 0.1");
		Until(() => Txt("SoruText") == "q%");
		Do("type CevapInputField r?x", "click SendButton");
		// The reminder giving n/2 shows that the slash in the changed password was stored as
		// typed.
		Until(() => Txt("PasswordText") == "n/2");
	}

	[Fact]
	public void PasswordReminderShowsTheQuestionThenThePassword()
	{
		Api("createuser/bob/secret/dev/0/0/email/first_pet/rex");
		ToAccount(6);
		// Only the id is typed before opening the reminder, which is expected to take the id over
		// from the login screen.
		Do("type UserIdInputField bob", "click ForgotButton", "wait 0.1");
		Assert.Equal("bob", Txt("UserIdText"));
		Until(() => Txt("SoruText") == "first_pet");
		Do("type CevapInputField rex", "click SendButton");
		Until(() => Txt("PasswordText") == "secret");
	}

	[Fact]
	public void ScoreTableListsTheModesWithTheOwnLineInBlue()
	{
		Score("bob", "Bob", 2, 1, 4, 1);
		Score("averyveryverylongid123", "Carol", 3, 1, 0, 1);
		Score("cem", "Cem", 1, -1, 0, 2);
		LoggedIn("bob");
		Runner.Boot();
		Do("click ScoreButton");
		// Builds each row as number, name, score and, when the Name text is blue, the word blue;
		// only active ScoreEntry(Clone) copies count.
		string[] Rows() => Runner.Active().Where(o => o.go.name == "ScoreEntry(Clone)")
			.Select(o => o.go.transform.Find("No").GetComponent<Text>().text + " " + o.go.transform.Find("Name").GetComponent<Text>().text
				+ " " + o.go.transform.Find("Score").GetComponent<Text>().text + (o.go.transform.Find("Name").GetComponent<Text>().color.Equals(Color.blue) ? " blue" : "")).ToArray();
		// The table fills from an asynchronous request, so the rows are polled until both have
		// arrived.
		Until(() => Rows().Length == 2);
		// bob's line shows his id rather than the name Bob, and Carol's line shows her name in
		// place of her long id; only the stored user's line is blue.
		Assert.Equal(new[] { "1 bob 14 blue", "2 Carol 10" }, Rows());
		Assert.Equal(L("ScoreAltBaslik5"), Txt("AltBaslik"));
		// The flag's name is the sheet name plus an index, as the Resources stub names its
		// sprites.
		Assert.Equal("GameItems_21", Pic("ScoreEntry(Clone)/Bayrak").name);
		// The first three pages are all expected to list the same two mode 1 scores; the fourth
		// lists cem's mode 2 score under its own title, and one more click returns to the first
		// title.
		for (int mode = 2; mode <= 3; mode++)
		{
			Do("click SagButton", "wait 0.05");
			Until(() => Rows().Length == 2);
			Assert.Equal(new[] { "1 bob 14 blue", "2 Carol 10" }, Rows());
		}
		Do("click SagButton");
		Until(() => Rows().Length == 1);
		Assert.Equal(new[] { "1 cem -10" }, Rows());
		Assert.Equal(L("ScoreAltBaslik6"), Txt("AltBaslik"));
		Do("click SagButton");
		Until(() => Rows().Length == 2);
		Assert.Equal(L("ScoreAltBaslik5"), Txt("AltBaslik"));
		Do("click BackButton", "wait 0.1");
		Assert.Equal(0, Scene);
	}

	[Fact]
	public void MainMenuShowsTheLeaders()
	{
		Api("createuser/bob/pw/dev/5/0/email/q/a");
		Score("bob", "Bob", 2, 1, 4, 1);
		Score("averyveryverylongid123", "Carol", 3, 1, 9, 2);
		Runner.Boot();
		// ilan is the MenuManager's field; its Onlines child turning active is taken as the sign
		// that the leaders have loaded.
		var ilan = Runner.Active().Select(o => o.go.GetComponent<MenuManager>()).First(m => m != null).ilan.transform;
		Until(() => ilan.Find("Onlines").gameObject.activeSelf);
		// bob leads all three of these boards with the only mode 1 score and shows avatar 5 from
		// his account; Carol, who has no account, leads the online board by name.
		foreach (var s in new[] { "Gunlukler/Gunluk", "Ayliklar/Aylik", "Yilliklar/Yillik" })
		{
			Assert.Equal("bob", Txt(s));
			Assert.Equal(Gamer.SpriteSec(5), Pic(s + "Avatar"));
			Assert.Equal("GameItems_62", Pic(s + "Bayrak").name);
		}
		Assert.Equal("Carol", Txt("Onlines/Online"));
		Assert.Equal("GameItems_63", Pic("Onlines/OnlineBayrak").name);
	}

	[Fact]
	public void EmptyFieldsGiveTheirMessages()
	{
		Api("createuser/bob/pw1/dev/0/0/email/q/rex");
		LoggedIn("bob");
		ToAccount(7);
		Do("click SifreButton", "wait 0.1", "click UpdateButton");
		// These messages are checked without Until: blank fields are expected to be refused on the
		// click itself, before any request is sent.
		Assert.Equal(L("UpdatePasswordMessage7"), Msg());
		Do("type PasswordInputField old", "click UpdateButton");
		Assert.Equal(L("UpdatePasswordMessage6"), Msg());

		// A blank id is reported before a blank password, and a blank id also keeps the reminder
		// from opening.
		Do("click CancelButton", "wait 0.1", "click UserButton", "wait 0.1", "type UserIdInputField  ", "click LoginButton");
		Assert.Equal(L("CreateUserMessage4"), Msg());
		Do("type UserIdInputField bob", "click LoginButton");
		Assert.Equal(L("CreateUserMessage3"), Msg());
		Do("type UserIdInputField ", "click ForgotButton", "wait 0.1");
		Assert.Equal(L("CreateUserMessage4"), Msg());

		Do("click CreateButton", "wait 0.1");
		// Each round clicks Create with one fewer field left empty, so the message names the first
		// blank field in order: id, password, question, answer.
		foreach (var (type, key) in new[] { ("UserIdInputField a", "CreateUserMessage4"), ("PasswordInputField b", "CreateUserMessage3"),
			("QuestionInputField c", "CreateUserMessage13"), ("AnswerInputField d", "CreateUserMessage14") })
		{
			Do("click CreateButton");
			Assert.Equal(L(key), Msg());
			Do("type " + type);
		}

		Do("click BackButton", "wait 0.1", "type UserIdInputField bob", "click ForgotButton");
		Until(() => Txt("SoruText") == "q");
		Do("click SendButton");
		Assert.Equal(L("CreateUserMessage14"), Msg());
	}

	[Fact]
	public void UnknownUserWrongPasswordAndWrongAnswerGiveTheirMessages()
	{
		Api("createuser/bob/pw1/dev/0/0/email/q/rex");
		ToAccount(6);
		Do("type UserIdInputField nobody", "type PasswordInputField pw1", "click LoginButton");
		Until(() => Msg() == L("LoginUserMessage4"));
		Do("type UserIdInputField bob", "type PasswordInputField pw2", "click LoginButton");
		Until(() => Msg() == L("LoginUserMessage6"));

		// Creating an id that already exists (bob) is expected to fail with System1 and keep the
		// create screen, scene 13, open.
		Do("click CreateButton", "wait 0.1", "type UserIdInputField bob", "type PasswordInputField x", "type QuestionInputField q", "type AnswerInputField a", "click CreateButton");
		Until(() => Msg() == L("System1"));
		Assert.Equal(13, Scene);

		Do("click BackButton", "wait 0.1", "type UserIdInputField nobody", "click ForgotButton");
		Until(() => Msg() == L("System1"));
		Do("click BackButton", "wait 0.1", "type UserIdInputField bob", "click ForgotButton");
		Until(() => Txt("SoruText") == "q");
		// A wrong answer gives its own message and must leave the password text empty.
		Do("type CevapInputField cat", "click SendButton");
		Until(() => Msg() == L("ForgotPasswordAlt2"));
		Assert.Equal("", Txt("PasswordText"));

		LoggedIn("bob");
		ToAccount(7);
		Do("click SifreButton", "wait 0.1", "type PasswordInputField pw2", "type NewPassword new", "click UpdateButton");
		Until(() => Msg() == L("LoginUserMessage6"));
	}

	[Fact]
	public void WithTheServerDownEachScreenSaysSo()
	{
		// With the service stopped, every request fails, and each screen must report this as
		// System1.
		web.Dispose();
		Runner.Boot();
		Do("click ScoreButton");
		Until(() => Msg() == L("System1"));
		Do("click BackButton", "wait 0.1", "click SingleGameButton", "wait 0.1", "click UserButton", "wait 0.1",
			"type UserIdInputField bob", "type PasswordInputField pw", "click LoginButton");
		Until(() => Msg() == L("System1"));
		Do("click ForgotButton", "wait 0.1");
		Until(() => Msg() == L("System1"));
		Do("type CevapInputField x", "click SendButton", "wait 0.05");
		Until(() => Msg() == L("System1"));
		Do("click BackButton", "wait 0.1", "click CreateButton", "wait 0.1", "type UserIdInputField a", "type PasswordInputField b",
			"type QuestionInputField c", "type AnswerInputField d", "click CreateButton");
		Until(() => Msg() == L("System1"));

		LoggedIn("bob");
		ToAccount(7);
		Until(() => Msg() == L("System1") && Txt("KumSaati") == null);
		Do("click SifreButton", "wait 0.1", "type PasswordInputField a", "type NewPassword b", "click UpdateButton");
		Until(() => Msg() == L("System1"));
	}
}
