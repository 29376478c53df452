using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SceneTests
	{
		[Fact]
		public void LogoLoadsTheTitleOnceItsAnimationIsOver()
		{
			new GameRun().Start("s_garvetra_logo");
			Assert.Equal(new[] { "s_garvetra_logo", "s_title" }, Engine.LevelRequests);
		}
	}
}
