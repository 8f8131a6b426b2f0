/*
 * Drives the in-game HUD from GameManager.control's playerData and settings. Awake registers it as
 * GameManager.gui and collects the virtual cameras under cameraParent. Update polls ammo, keys,
 * health and reputation every frame. UpdateItem sets the medkit and showAmmo flags, and UpdateAmmo
 * reads them to choose what it shows. Other code calls the public methods for notes, dialog
 * answers, load progress, timer and camera switching. The FadeTo and FadeFrom coroutines animate
 * the dark overlay, and FadeTo ends by starting a scene load.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;

public class GameGuiManager : MonoBehaviour{

	[Header("Stats")]
	public Image health;
	public Image health2;
	public Image damage;
	public Sprite healSprite;
	public List<Sprite> noteSprites;
	public List<Sprite> itemSprites;
	public TextMeshProUGUI ammoText;
	public TextMeshProUGUI ammoInClipText;
	public TextMeshProUGUI keysText;
	public TextMeshProUGUI specialKeysText;
	public TextMeshProUGUI repText;
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI levelText;

	[Header("Note")]
	public GameObject note;
	public TextMeshProUGUI noteTitleText;
	public TextMeshProUGUI noteBodyText;

	[Header("Dialog")]
	public List<TextMeshProUGUI> answers;

	[Header("LoadScreen")]
	public Slider progressSlider;

	[Header("Active Item")]
	public Image item;
	public Image itemBullet;
	public Image itemClip;

	/// <summary>
	/// Both flags are written only by UpdateItem, and an id of -1 leaves them at their last values.
	/// </summary>
	bool medkit;
	bool showAmmo;

	[Header("DarkScreen")]
	public Image dark;
	public float fadeFromStartTime;
	public float fadeFromStartSmoothing;
	public Color fadeFromStart = Color.black;

	[Header("Cameras")]
	public Transform cameraParent;
	public CinemachineVirtualCamera[] cameras;
	/// <summary>
	/// -1 matches no camera index, so the first UpdateCamera call always applies.
	/// </summary>
	public int currentCamera = -1;

	void Awake(){
		GameManager.gui = this;
		// UpdateCamera uses the hierarchy order of these children as its id.
		cameras = cameraParent.GetComponentsInChildren<CinemachineVirtualCamera>();
	}

	void Start(){
		UpdateItem(-1);
		StartCoroutine(FadeFrom(fadeFromStartTime, fadeFromStartSmoothing, fadeFromStart));
	}

	public void UpdateCamera(int id){
		if(currentCamera == id) return;

		foreach(CinemachineVirtualCamera cam in cameras){
			// All cameras drop to priority 9 and the chosen one rises to 10, so Cinemachine makes
			// it the live camera.
			cam.Priority = 9;
		}
		
		cameras[id].Priority = 10;
		currentCamera = id;
	}

	public void UpdateItem(int id){
		if(id == -1){
			item.enabled = false;
		} else {
			item.enabled = true;
			item.sprite = itemSprites[id];
			// Id 1 is a gun: its icon comes from the equipped gun, not from itemSprites. Id 2
			// shows heal ammo, and any other id shows no ammo.
			if(id == 1){
				item.sprite = GameManager.control.guns[GameManager.control.playerData.gun].itemSprite;
				medkit = false;
				showAmmo = true;

			} else if(id == 2){
				medkit = true;
				showAmmo = true;

			} else {
				medkit = false;
				showAmmo = false;
			}
		}
	}

	void UpdateAmmo(){
		if(showAmmo){
			if(medkit){
				ammoInClipText.text = GameManager.control.playerData.healAmmo.ToString();
				ammoText.text = "";

				itemBullet.enabled = true;
				itemClip.enabled = false;
				itemBullet.sprite = healSprite;
			} else {
				itemBullet.enabled = true;
				itemClip.enabled = true;
				itemBullet.sprite = GameManager.control.guns[GameManager.control.playerData.gun].ammoSprite;
				// The clip sprite appears only when showAmmoAsClips is on and the gun does not
				// reload per bullet. Otherwise both images use the ammo sprite.
				itemClip.sprite = !(GameManager.control.guns[GameManager.control.playerData.gun].reloadPerBullet || !GameManager.control.settings.showAmmoAsClips) ? GameManager.control.guns[GameManager.control.playerData.gun].clipSprite : GameManager.control.guns[GameManager.control.playerData.gun].ammoSprite;

				// This is integer division, so 95 rounds with 30 per clip shows "3".
				if(GameManager.control.settings.showAmmoAsClips && !GameManager.control.guns[GameManager.control.playerData.gun].reloadPerBullet) ammoText.text = (GameManager.control.playerData.ammo[GameManager.control.playerData.gun] / GameManager.control.guns[GameManager.control.playerData.gun].ammoPerClip).ToString();
				else ammoText.text = GameManager.control.playerData.ammo[GameManager.control.playerData.gun].ToString();

				ammoInClipText.text = GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun].ToString();

			}
		} else {
			itemBullet.enabled = false;
			itemClip.enabled = false;
			ammoInClipText.text = "";
			ammoText.text = "";
		}
	}

	void UpdateKeys(){
		keysText.text = GameManager.control.playerData.keys.ToString();
		specialKeysText.text = GameManager.control.playerData.specialKeys.ToString();
	}

	void UpdateHealth(){
		// Setting 0 uses the first bar, 1 uses the second, and 2 hides both.
		if(GameManager.control.settings.healthBar == 0){
			health.gameObject.SetActive(true);
			health2.gameObject.SetActive(false);
			// Health is read on a 0..100 scale. At 40, the bar fills to 0.4, with green 0.4 and
			// red 0.6.
			health.fillAmount = GameManager.control.playerData.health * 0.01f;
			Color col = health.color;
			col.g = GameManager.control.playerData.health * 0.01f;
			col.r = 1 - GameManager.control.playerData.health * 0.01f;
			health.color = col;
		} else if(GameManager.control.settings.healthBar == 1){
			health.gameObject.SetActive(false);
			health2.gameObject.SetActive(true);
			health2.fillAmount = GameManager.control.playerData.health * 0.01f;
			Color col = health2.color;
			col.g = GameManager.control.playerData.health * 0.01f;
			col.r = 1 - GameManager.control.playerData.health * 0.01f;
			health2.color = col;
		} else if(GameManager.control.settings.healthBar == 2){
			health.gameObject.SetActive(false);
			health2.gameObject.SetActive(false);
		}
		if(GameManager.control.settings.showScreenBlood){
			Color col = Color.white;
			// Alpha is 0.75 at 0 health and reaches 0 at about 56 health. Above that it goes
			// negative, so the blood only shows at low health.
			col.a = 0.75f - (GameManager.control.playerData.health * 0.01333f);
			damage.color = col;
		}
	}

	void UpdateRep(){
		repText.text = GameManager.control.playerData.reputation.ToString();
	}

	public void OpenNote(string title, string body, int id){
		// The note's first child holds the background image, and id indexes noteSprites.
		note.transform.GetChild(0).GetComponent<Image>().sprite = noteSprites[id];
		noteTitleText.text = title;
		noteBodyText.text = body;
		note.SetActive(true);
		GetComponent<Menus.MenuManager>().ChangeMenu(1);

		Debug.Log("Opened Note");
		Time.timeScale = 0f;
		Time.timeScale = 1;
		// The cursor is unlocked so the note can be used with the mouse.
		Cursor.lockState = CursorLockMode.None;
	}
	public void CloseNote(){
		Time.timeScale = 1;
		note.SetActive(false);
		GetComponent<Menus.MenuManager>().ChangeMenu(-1);
		Debug.Log("Closed Note");
	}

	public void OpenDialogAnswers(List<string> names){
		for (int i = 0; i < names.Count; i++){
			// Answers are numbered from 1, and names must not outnumber the answers fields.
			answers[i].text = (i+1) + ". " + names[i];
		}
	}
	public void CloseDialogAnswers(){
		foreach(TextMeshProUGUI answer in answers){
			answer.text = "";
		}
	}

	public void UpdateProgress(float progress){
		progressSlider.value = progress;
	}

	public void UpdateTimer(string time, string level){
		timerText.text = time;
		levelText.text = level;
	}

	public IEnumerator FadeTo(float time, float smoothing, Color color, string level){
		dark.gameObject.SetActive(true);
		// Alpha climbs from 0 in steps of smoothing until it reaches 2, waiting smoothing/time
		// seconds per step. With smoothing 0.1 and time 1, that is 20 steps of 0.1 s.
		for(float f = 0; f < 2; f += smoothing){
			color.a = f;
			dark.color = color;
			yield return new WaitForSeconds(smoothing/time);
		}
		GameManager.control.loading = false;
		// The scene coroutine runs on GameManager.control, not on this object, so it does not
		// depend on this GUI's lifetime.
		GameManager.control.StartCoroutine(GameManager.control.GoToScene(level, 1));
	}

	public IEnumerator FadeFrom(float time, float smoothing, Color color){
		// Alpha falls from 1 in steps of smoothing until it passes -1, and then the overlay is
		// deactivated.
		for(float f = 1; f > -1; f -= smoothing){
			color.a = f;
			dark.color = color;
			yield return new WaitForSeconds(smoothing/time);
		}
		dark.gameObject.SetActive(false);
	}

	/// <summary>
	/// The HUD is refreshed by polling every frame, not by change events.
	/// </summary>
	void Update(){
		UpdateAmmo();
		UpdateKeys();
		UpdateHealth();
		UpdateRep();
	}

}
