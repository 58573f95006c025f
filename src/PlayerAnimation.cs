using UnityEngine;
using System.Collections.Generic;

public class PlayerAnimation : MonoBehaviour {
	public const string IDLE = "idle";
	public const string WALK = "walk";
	public const string WALKBACK = "walkback";
	public const string RUN = "run";
	public const string JUMP_IDLE = "jump_idle";
	public const string JUMP_START = "jump_start";
	public const string JUMP_END = "jump_end";
	public const string THROW = "throw";
	public const string DODGE = "dodge";
	public const string DODGEBACK = "dodgeback";
	public const string PUNCH = "punch";
    public const string SLEEP = "sleep";
    public const string STANDUP = "standup";
	public const string DIE = "die";
	public const string GOINGDOWN = "goingdown";
	public const string PUSHING = "pushing";

	public string modelName;
	[HideInInspector]
	public bool notInterrupt = false;

	private GameObject currentModel;
	private Animation modelAnimation;
	private Transform handPosition;
	private GameObject handFlare;
	
	//Current animation played, if there is any 
	private string currentAnimation;
	//list of animations gotten from resources: Name -> path
	private Dictionary <string, string> animations;
	//list of types of animation: Name -> type
	private Dictionary <string, WrapMode> animationsType;

	//path's animations and model 
	private string pathModel = "FPS_CharacterPack_F/Models Legacy/";
	private string pathAni = "FPS_CharacterPack_F/Animations Legacy/";
	// Use this for initialization
	void Start () {
		// The keys in this table are the clip names used by the Play and CrossFade calls, and each
		// must also be in animationsType, or the lookup in MakeCharacterModel throws.
		animations = new Dictionary <string, string>();
		animations.Add(IDLE, "m01@Idle01");
		animations.Add(WALK, "m01@Move01_F");
		animations.Add(WALKBACK, "m01@Move01_B");
		animations.Add(RUN, "m01@Move01_F_Fast");
		animations.Add(JUMP_IDLE, "m01@Jump01_Idle");
		animations.Add(JUMP_START, "m01@Jump01_Start");
		animations.Add(JUMP_END, "m01@Jump01_End");
		animations.Add (THROW, "m01@Throw01");
		animations.Add(DODGE, "m01@Dodge01_F");
		animations.Add(DODGEBACK, "m01@Dodge01_B");
		animations.Add (PUNCH, "m01@Punch01_BH");
        animations.Add(SLEEP, "m01@Down01_F_Idle01");
        animations.Add(STANDUP, "m01@Standup01");
		animations.Add (DIE, "m01@Die01");
		animations.Add (GOINGDOWN, "m01@Down01_F");
		animations.Add (PUSHING , "m01@Fire_Move01_F");

		animationsType = new Dictionary<string, WrapMode>();
		animationsType.Add (IDLE, WrapMode.Loop);
		animationsType.Add (WALK, WrapMode.Loop);
		animationsType.Add (WALKBACK, WrapMode.Loop);
		animationsType.Add (RUN, WrapMode.Loop);
		animationsType.Add (JUMP_IDLE, WrapMode.Loop);
		// The Once clips are the one-shot moves that ShowAnimation chains into a follow-up
		// animation.
		animationsType.Add (JUMP_START, WrapMode.Once);
		animationsType.Add (JUMP_END, WrapMode.Once);
		animationsType.Add (THROW, WrapMode.Once);
		animationsType.Add(DODGE, WrapMode.Once);
		animationsType.Add (DODGEBACK, WrapMode.Once);
		animationsType.Add (PUNCH, WrapMode.Once);
		animationsType.Add (SLEEP, WrapMode.Loop);
		animationsType.Add (STANDUP, WrapMode.Once);
		animationsType.Add (DIE, WrapMode.Once);
		animationsType.Add (GOINGDOWN, WrapMode.Once);
		animationsType.Add (PUSHING, WrapMode.Loop);
		// The model must be built after both tables are filled, because it reads them to attach
		// the clips.
		MakeCharacterModel ();

		foreach(var skin in currentModel.GetComponentsInChildren<SkinnedMeshRenderer>(true)) {
			foreach (Transform bone in skin.bones) {
				// If no bone has this name, handPosition stays null and Update fails as soon as a
				// flare is set.
				if (bone.name == "Bip01 R Hand") {
					//this is the hand position
					handPosition = bone;
				}
			}
		}


	}
	void Update() {
		if (handFlare) {
			handFlare.transform.position = handPosition.position;
		}
	}
	public void SetFlare(GameObject flare) {
		handFlare = flare;
	}

	/******************
	 * Animations 
	 * Methods
	 ***********************/
	 public void FadeAnimation(string animationName = IDLE, bool setAsCurrent = true) {
	 	// Calls are ignored while notInterrupt is set or when the clip is already current, so a
	 	// repeated call does not restart the cross-fade.
	 	if(notInterrupt || animationName == currentAnimation) return;
		modelAnimation.CrossFade(animationName, 0.2f);
		if (setAsCurrent) {
			currentAnimation = animationName;
		}
	 }
	/*
	 * Use this method to show an animation
	 * there is some special animations: they ends in another
	 * while a special animation plays, the caller sets the flag var "notInterrupt" in true
	 * so while any special flag is happening, it ignore other animations
	 */
	public void ShowAnimation(string animationName = IDLE) {
		if (notInterrupt || animationName == currentAnimation) return;
		// Chained animations leave currentAnimation unchanged. As a result, THROW, JUMP_END and
		// the dodges go back to whatever was playing before.
		modelAnimation.Play (animationName);
		bool special = false;
		// startTime is passed as the fade length of the queued follow-up. For example, JUMP_START
		// fades into JUMP_IDLE over 0.2 seconds.
		float startTime = 2.0f;
		// PUNCH and STANDUP keep these defaults and go back to IDLE over 2 seconds.
		string next = IDLE;
		if (animationName == THROW) {
			special = true;
			startTime = 1.1f;
			next = currentAnimation;
		} else if (animationName == PUNCH) {
			special = true;
		} else if (animationName == STANDUP) {
			special = true;
			startTime = 1.3f;
		} else if (animationName == JUMP_START) {
			special = true;
			startTime = 0.2f;
			next = JUMP_IDLE;
		} else if (animationName == JUMP_END) {
			special = true;
			startTime = 0.5f;
			next = currentAnimation;
		} 
		else if (animationName == DODGE || animationName == DODGEBACK) {
			special = true;
			next = currentAnimation;
		}
		if (special) {
			modelAnimation.CrossFadeQueued(next, startTime, QueueMode.PlayNow);
		} else {
			currentAnimation = animationName;
		}
	}

	public string GetCurrentAnimation() {
		return currentAnimation;
	}
	//take the animations from the Resources and put them in the prefab model
	private void MakeCharacterModel () {
		string path = pathModel + modelName;
		GameObject model = Resources.Load(path) as GameObject;
		//Instantiate the gameobject model to have access in this class
		currentModel = Instantiate(model, transform.position, transform.rotation) as GameObject;
		
		//Get the animation couse it is inside the gameobject model (prefab)
		modelAnimation = currentModel.GetComponent<Animation>();
		foreach (string animation in animations.Keys) {
			//loop throught the animation's list and 
			//Instantiates the animation and gets the animation clip, a animation in resources is composed of a gameobject and a animation clip
			string pat = pathAni + animations[animation];
			GameObject animGo = Resources.Load(pat) as GameObject;
			// This sets the wrap mode on the clip itself, so the loaded asset keeps that mode.
			animGo.GetComponent<Animation>().clip.wrapMode = animationsType[animation];
			//add the animation clip into the animation
			modelAnimation.AddClip(animGo.GetComponent<Animation>().clip, animation);
		}
		// The model is parented to this object so it moves with it, and Update keeps the flare on
		// the hand bone.
		currentModel.transform.parent = this.transform;
		currentModel.SetActive (true);
        // The character starts in the looping sleep pose, which becomes the current animation.
        ShowAnimation(SLEEP);
	}
}
