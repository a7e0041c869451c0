/*
 * Two game tests. The first sets the cloud's body and the player by hand and checks the values the
 * scene's scripts give them after a frame. The second plays a round through a landing, a hit and
 * game over, and checks that the landing effect, coin, pushed cake and explosion each appear and
 * are gone after set game times.
 */
using System.Linq;
using TinyRoar.Framework;
using UnityEngine;
using Xunit;
using static Play;

public class ComponentTests : GameTest
{
	[Fact]
	public void J22_TheWorldsSmallComponentsDriftPinAndSetUp()
	{
		Launch();
		var cloud = GameObject.Find("Background0").transform.Find("Cloud");
		var body = cloud.GetComponent<Rigidbody2D>();
		Assert.Equal(0.5f, body.velocity.x, 3);
		cloud.position = new Vector3(301, 3, 0);
		Host.Step();
		Assert.Equal(-63f, cloud.position.y, 3);
		cloud.GetComponent<ApplyForce>().AddForce();
		Assert.Equal(1f, body.velocity.x, 3);
		cloud.GetComponent<ApplyForce>().Restart();
		Assert.Equal(0.5f, body.velocity.x, 3);

		Assert.False(Input.multiTouchEnabled);
		Player.transform.position = new Vector3(2, 2, 0);
		Host.Step();
		// The player is pinned: one frame after being moved to (2, 2, 0), its local position is
		// back at this fixed value.
		Assert.Equal(new Vector3(0, -2.037477f, -0.4f), Player.transform.localPosition);
	}

	[Fact]
	public void J22_EffectsPlayAndRemoveThemselves()
	{
		Launch();
		StartRound();
		Until(() => Spawner.lastSpawnedCakePieceObj && Mathf.Abs(Spawner.lastSpawnedCakePieceObj.transform.position.x) < 2f, 10f, "a cake");
		Tap("ClickableArea");
		Until(() => Gm.currentScore == 1, 3f, "a landing");
		var landed = Spawner.fixedCakesContainer.GetChild(0);
		var coin = Player.transform.Find("Coin").gameObject;
		Assert.True(landed.Find("JumpOnEffect") && coin.activeSelf);
		Host.Run(0.5f);
		Assert.Null(landed.Find("JumpOnEffect"));
		Assert.False(coin.activeSelf);

		Until(() => Player.pushed, 20f, "the hit");
		var pushed = Spawner.powerUpsContainer.Cast<Transform>().Single(t => t.name == "PushedCake(Clone)");
		Assert.Equal("TomFalling", Player.transform.Find("FallingSound").GetComponent<AudioSource>().clip.name);
		Host.Run(2.1f);
		// A destroyed object tests false, so this checks that the pushed cake is gone 2.1 s after
		// the hit.
		Assert.False(pushed);
		var explosion = GameObject.Find("CakeExplosion(Clone)");
		Assert.NotNull(explosion);
		Host.Run(1.1f);
		Assert.False(explosion);

		Until(() => Shown(Layer.GameOver), 15f, "game over after both offers");
		Tap("HomeButton");
		Assert.True(Shown(Layer.Main));
		Assert.Equal(GameplayStatus.Menu, Status);
	}
}
