/*
 * Scrolls as a parallax layer and unlocks its achievement once its right edge is within 480 units
 * ahead of the lead player. The unlock is requested again on every frame after that.
 */
using UnityEngine;

public class GameLandmark : GameParallaxScroller
{
	public Achievement achievement;
	
	protected override void LateUpdate()
	{
		base.LateUpdate();
		
		GamePlayer player = GameGlobal.GetPlayerInLead();

		if (null == player)
		{
			return;
		}

		if ((xform2D.position.x + size.x - player.GetPosition().x) < 480)
		{
			AchievementManager.UnlockAchievement(achievement);
		}
	}
}
