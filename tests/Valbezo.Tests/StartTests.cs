/*
 * Checks the first start's age question on a fresh save. Yes leads to the title and is remembered,
 * so the next start in the same folder goes straight to the title. No asks the engine to quit when
 * the build variable says so, and leaves the age unset. Title gives the main menu's object only
 * once the navigation switch has ended.
 */
using System;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	public class StartTests
	{
		const string Popup = "UIRoot/Camera/Anchor_Popup/COPPAPopup/";

		// The title panel once it is shown and its slide is over.
		static GameObject Title()
		{
			MainMenuScreenBFF menu = UnityEngine.Object.FindObjectOfType(typeof(MainMenuScreenBFF)) as MainMenuScreenBFF;
			return menu != null && !NavigationManager.IsSwitching ? menu.gameObject : null;
		}

		[Fact]
		public void FirstStartAsksTheAgeThenShowsTheTitleAndTheNextStartDoesNotAsk()
		{
			string folder = World.Fresh();
			Boot.Start();
			Assert.True(World.RunUntil(() => Commands.Find(Popup + "Button_Yes") != null, 10f));
			Assert.Null(Title());
			Assert.True(Commands.Click(Popup + "Button_Yes"));
			Assert.True(World.RunUntil(() => Title() != null, 10f));
			Assert.True(LegalTermsSystem.Instance.AgeCriteriaMet);
			Assert.True(ValbezoGame.IsInitialized);

			World.Fresh(folder);
			Boot.Start();
			// The wait ends on either the title or the popup, so a question that is wrongly asked
			// again shows up as a failed assertion instead of a timeout.
			Assert.True(World.RunUntil(() => (Title() ?? Commands.Find(Popup + "Button_Yes")) != null, 10f));
			Assert.NotNull(Title());
		}

		[Fact]
		public void AnsweringNoQuitsWhenTheBuildSaysSo()
		{
			World.Fresh();
			Boot.Start();
			Assert.True(World.RunUntil(() => Commands.Find(Popup + "Button_No") != null, 10f));
			Assert.True(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.legalterms.forcequitonno"));
			Commands.Click(Popup + "Button_No");
			Assert.True(Engine.QuitRequested);
			Assert.False(LegalTermsSystem.Instance.IsAgeCriteriaSet);
		}
	}
}
