/*
 * Starts the game from the intro or main scene and checks what loading leaves behind: the main
 * menu shown, blocks generated, a save file written, and the best-score labels filled from the
 * leaderboard when signed in or left at 0 offline.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Start_runs_the_intro_into_the_loaded_main_menu()
	{
		GameScene.Reset();
		Engine.LoadScene("intro");
		GameScene.Run(3f);
		GameScene.RunUntilLoaded();

		Assert.NotNull(GameObject.Find("GameManager"));
		// More than 30 generator children show that the blocks were generated.
		Assert.True(GameObject.Find("BlockGenerator").transform.childCount > 30);
		Assert.True(GameScene.Visible(UISTATE.MAIN_MENU));
		Assert.True(GameScene.Visible(UISTATE.MAIN_BUTTON_PANEL));
		Assert.Equal(CUILoading.LOADING_STEP.END, GameScene.Screen<CUILoading>(UISTATE.LOADING).current_loading_step);
		Assert.False(GameScene.Visible(UISTATE.LOADING));
		Assert.True(SA_Singleton<UM_GameServiceManager>.Instance.IsConnected);
		// A new user starts with 10 carrots.
		Assert.Equal(10, CUserManager.Instance.owner.carrot);
		Assert.Contains("carrot", File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt")));
		Assert.Equal("Your Best [FFCD00]0[-]", GameScene.Label("label_your_best"));
		Assert.Equal("World Best [FFCD00]0[-]", GameScene.Label("label_world_best"));
	}

	[Fact]
	public void A_second_start_loads_the_saved_data()
	{
		GameScene.LoadMain();
		CUserManager.Instance.owner.update_best_score(1234);
		CUserManager.Instance.owner.update_carrot(77);
		CSaveFileManager.Instance.save(CUserManager.Instance.owner.ToString());

		GameScene.LoadMain(3f, true);

		Assert.Equal(77, CUserManager.Instance.owner.carrot);
		// The best score is shown with a thousands separator.
		Assert.Equal("Your Best [FFCD00]1,234[-]", GameScene.Label("label_your_best"));
	}

	[Fact]
	public void Signed_in_the_leaderboard_score_fills_both_bests_and_offline_neither()
	{
		GameScene.Reset();
		// The score is submitted before the scene loads, so both labels read it once sign-in
		// answers.
		SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("leaderboard_high_score", 321);
		Engine.LoadScene("main");
		GameScene.Run(3f);
		GameScene.RunUntilLoaded();
		Assert.Equal("Your Best [FFCD00]321[-]", GameScene.Label("label_your_best"));
		Assert.Equal("World Best [FFCD00]321[-]", GameScene.Label("label_world_best"));

		// Signed out before the sign-in answer: the data loads offline.
		GameScene.Reset();
		SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("leaderboard_high_score", 321);
		Engine.LoadScene("main");
		Engine.Frame(GameScene.DT);
		// Signing out one frame into the load, before sign-in answers, makes the data load
		// offline.
		SA_Singleton<UM_GameServiceManager>.Instance.Disconnect();
		GameScene.RunUntilLoaded();
		Assert.Equal(CUILoading.LOADING_STEP.END, GameScene.Screen<CUILoading>(UISTATE.LOADING).current_loading_step);
		Assert.Equal(10, CUserManager.Instance.owner.carrot);
		Assert.Equal("Your Best [FFCD00]0[-]", GameScene.Label("label_your_best"));
		Assert.Equal("World Best [FFCD00]0[-]", GameScene.Label("label_world_best"));
	}
}
