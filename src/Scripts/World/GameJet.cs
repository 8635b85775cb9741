/*
 * A jet that repeatedly crosses the sky ahead of the lead player, shaking the camera and playing a
 * fly-by sound on each pass. It positions itself through a GameParallaxScroller on the same
 * object. It starts disabled, so it only moves after being enabled.
 */
using UnityEngine;

public class GameJet : GameEntity
{
	public AudioClip flyby;
	
	GameParallaxScroller scroller;

	float timeElapsed;
	float timeToSpawn;
	
	public override void Reset()
	{
		scroller.SetPosition2D(Vector3.zero);
		timeElapsed = 0;
		// The first pass comes after 12 to 16 seconds and later ones after 10 to 30. Only the
		// leftward speed of 1200 is set here; the rest of the base motion state is not cleared.
		timeToSpawn = UnityEngine.Random.Range(12.0f, 16.0f);
		velocity.Set(-1200.0f, 0.0f, 0.0f);
		scroller.SetScrollFactor(scroller.scrollFactor);
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		timeElapsed += Time.deltaTime;
		if (timeElapsed > timeToSpawn)
		{
			Vector3 position = GetPosition();

            GamePlayer player = GameGlobal.GetPlayerInLead();
            position.x = player.GetPosition().x + GameGlobal.camera.GetFovSizeHorz();

			// Placed one horizontal field of view ahead of the lead player, and above half the
			// vertical field of view by the scroller's height plus 0 to 199.
			position.y = GameGlobal.camera.GetFovSizeVert() / 2.0f + scroller.size.y + UnityEngine.Random.Range(0, 200);
			scroller.SetPosition2D(position);

			GameGlobal.camera.Shake(1.5f, 0.02f);
			GameGlobal.soundManager.PlaySound(flyby);
			
			timeElapsed = 0.0f;
			timeToSpawn = UnityEngine.Random.Range(10.0f, 30.0f);
		}
	}
	
	protected override void OnAwake()
	{
		base.enabled = false;
		scroller = GetComponent<GameParallaxScroller>();
	}
}
