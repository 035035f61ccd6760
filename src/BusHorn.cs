/*
 * Sounds a horn and flashes two lens flares on an active item when the player or a random enemy is
 * close behind it in the same lane. Each frame Update raises and lowers the brightness; an
 * approach gets two full flashes, and the item then stays dark until no one is near and Reset
 * clears the count.
 */
using UnityEngine;

public class BusHorn : MonoBehaviour {

	public GameObject leftLight, rightLight;
	private AudioSource claxon;
	private LensFlare leftFlare, rightFlare;
	private float maxBrightness;
	private float minBrightness;
	private float deltaBrightness;
	private float brightness;
	private bool lightUp;
	private int numFlashes;
	/// <summary>
	/// One flash is a rise from 0 to maxBrightness and a fall back to 0, moving by deltaBrightness
	/// each frame, so about four frames each way.
	/// </summary>
	private int maxFlashes = 2;
	private float distOn = 15;
	private Item item;
	private bool flashing;
	// Use this for initialization
	void Start () {
		
		deltaBrightness = 0.1f;
		maxBrightness = 0.4f;
		brightness = minBrightness = 0.0f;
		lightUp = true;
		flashing = false;
		
		claxon = transform.GetComponent<AudioSource> ();
		
		leftFlare = leftLight.GetComponent <LensFlare> ();
		rightFlare = rightLight.GetComponent <LensFlare> ();
		
		leftFlare.fadeSpeed = 10.0f;
		rightFlare.fadeSpeed = 10.0f;
		
		item = transform.GetComponentInParent<Item> ();

	}
	
	// Update is called once per frame
	void Update () {

		if (item.itemActive == false) {

			Reset();

		} else {

			// Passes SettingMaterial's distance and offset into the flare shader globals every
			// frame while the item is active.
			if (SettingMaterial.instance != null) {

				Shader.SetGlobalFloat ("_Dist_Flare", SettingMaterial.instance.distance);
				Shader.SetGlobalVector ("_QOffset_Flare", SettingMaterial.instance.offset);

			}

			// Once flashing starts, it keeps going even if the target moves away, until maxFlashes
			// are done. While a target is still near after that, neither Reset nor the horn runs,
			// so the horn plays once per approach.
			if (GameAttribute.gameAttribute.isPlaying == false || 
			    ((GameController.instace == null || !IsNear()) && (flashing == false || numFlashes >= maxFlashes)))
			{
				Reset ();
			} else {

				if (numFlashes < maxFlashes) {
					
					if (!flashing) {claxon.Play();}
					flashing = true;
					
					if (lightUp) {
						if (brightness < maxBrightness) {
							brightness += deltaBrightness;
						} else {
							lightUp = false;
						}
						
					} else {
						if (brightness > minBrightness) {
							brightness -= deltaBrightness;
						} else {
							numFlashes++;
							lightUp = true;
						}
					}
					
				} 

			}

			leftFlare.brightness = brightness;
			rightFlare.brightness = brightness;

		}

	}
	
	void Reset () {
		lightUp = true;
		numFlashes = 0;
		brightness = 0;
		flashing = false;
		
	}
	
	/// <summary>
	/// Near means within distOn units, with the item's minimum z beyond the target's maximum z, and
	/// in the same lane. The player is checked first, then each random enemy.
	/// </summary>
	private bool IsNear () {
		
		Controller player = GameController.instace.GetPlayerController();
		
		if (player != null) {
			
			Vector3 distance = transform.position - player.transform.position;
			if (distance.magnitude <= distOn) {
				
				float itemMinz = item.GetBoxMin().z;
				float playerMaxz = player.GetBoxMax().z;
				
				if (itemMinz > playerMaxz && SameLane (player)) {
					
					return true;
				}
			}
		}
		
		foreach (ControllerEnemyRandom enemy in GameController.instace.GetEnemyRandomController()) {
			
			Vector3 distance = transform.position - enemy.transform.position;
			
			if (distance.magnitude <= distOn) {
				
				float itemMinz = item.GetBoxMin().z;
				float playerMaxz = enemy.GetBoxMax().z;
				
				if (itemMinz > playerMaxz && SameLane (enemy)) {
					
					return true;
				}
			}
			
		}
		
		return false;
		
	}
	
	/// <summary>
	/// In the same lane when the target's maximum x, minimum x or centre x lies strictly inside the
	/// item's x range.
	/// </summary>
	private bool SameLane (Controller player) {
		
		if (	(player.GetBoxMax().x > item.GetBoxMin().x && player.GetBoxMax().x < item.GetBoxMax().x) ||
		    (player.GetBoxMin().x > item.GetBoxMin().x && player.GetBoxMin().x < item.GetBoxMax().x) ||
		    (player.transform.position.x > item.GetBoxMin().x && player.transform.position.x < item.GetBoxMax().x)) {
			return true;
		}
		
		return false;
	}

}
