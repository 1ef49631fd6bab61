/*
 * A collectible resource pickup that grows in over a quarter second. Once told to follow, it flies
 * in camera space toward the matching resource icon and is eaten on arrival. FoodValue works out
 * the amount at eating time from the base or override value and several player multipliers. While
 * the Hoard ability is active, every pickup starts flying on its own.
 */
using System;
using UnityEngine;

public class Food : MonoBehaviour
{
	[SerializeField]
	private ResourceType resourceType;
	[SerializeField]
	private bool bigOne;
	private FoodController foodController;
	private bool followPlayer;
	private float timeFollowing;
	private float timeStartFollowing;
	private float timeScalingIn;
	private Vector3 startPos;
	private Vector3 startScale;
	private Vector3 targetPos;
	private Collider myCollider;
	[SerializeField]
	private int foodValueOverride = -1;
	private int foodValue = 100;
	private const float TimeToStartFollow = 0.15f;
	private const float TimeToFollow = 0.5f;
	private const float TimeToScaleIn = 0.25f;
	public ResourceType ResourceType => resourceType;
	private void Awake()
	{
		startScale = transform.localScale;
		myCollider = GetComponent<Collider>();
		// The controller reference is assigned inside this delegate rather than directly, so any
		// code that uses foodController relies on this delegate having run.
		ProtectedSingletonBehavior<FoodController>.DoAfterAwake(delegate
		{
			foodController = FoodController.GetInstance();
		});
		// Vampires never get health pickups; the object removes itself.
		if ((bool)Global.PlayerClass && Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Vampire && resourceType == ResourceType.Health)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
	public int FoodValue
	{
		get
		{
			// The getter writes 20 into foodValue for Health and Mana. A value given through the
			// setter therefore only lasts for other types, unless the override is set.
			switch (ResourceType)
			{
			case ResourceType.Health:
				foodValue = 20;
				break;
			case ResourceType.Mana:
				foodValue = 20;
				break;
			}
			if (foodValueOverride > -1)
			{
				foodValue = foodValueOverride;
			}
			float num = (bigOne ? 2 : 1);
			float num2 = (PlayerLogic.Player.SpecialAbility.IsActive<SpecialAbilities.Hoard>() ? 2f : 1f);
			float num3 = (PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.SoulSiphon) ? 1.33f : 1f);
			float num4 = ((ResourceType == ResourceType.Health) ? PlayerLogic.Player.GetChallengeBuffPercent(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.RedEssenceGainBoost) : 1f);
			float num5 = ((ResourceType == ResourceType.Mana) ? PlayerLogic.Player.GetChallengeBuffPercent(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.BlueEssenceGainBoost) : 1f);
			float num6 = ((ResourceType == ResourceType.Essence) ? (PlayerLogic.Player.GetChallengeBuffPercent(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.YellowEssenceGainBoost) * (float)Global.SessionProgressData.CurrentRound) : 1f);
			// Example: an Essence pickup set to 50, with buff 1, in round 2, with Soul Siphon
			// gives floor(50 × 1.33 × 2) = 133. A big health pickup with Hoard active and buff 1
			// gives 20 × 2 × 2 = 80.
			return Mathf.FloorToInt((float)foodValue * num * num3 * num4 * num5 * num6 * num2);
		}
		set
		{
			foodValue = value;
		}
	}

	private void Update()
	{
		if (!GameSession.GamePaused)
		{
			ScaleIn();
			FollowPlayer();
			if (!followPlayer && PlayerLogic.Player.SpecialAbility.IsActive<SpecialAbilities.Hoard>())
			{
				StartFollowingPlayer();
			}
		}
	}
	private void ScaleIn()
	{
		// Unscaled time keeps this running regardless of Time.timeScale. The lerp clamps, so the
		// scale stays at startScale after 0.25 s.
		timeScalingIn += Time.unscaledDeltaTime;
		float t = Mathf.Lerp(0f, 1f, timeScalingIn / 0.25f);
		transform.localScale = Vector3.Lerp(Vector3.zero, startScale, t);
	}
	private void FollowPlayer()
	{
		if (!followPlayer)
		{
			return;
		}
		timeStartFollowing += Time.unscaledDeltaTime;
		// The pickup waits 0.15 s and then eases over 0.5 s of smoothstep. The value is read only
		// when it lands.
		if (!(timeStartFollowing < 0.15f))
		{
			timeFollowing += Time.unscaledDeltaTime;
			float t = LerpFunctions.SmoothStep(timeFollowing / 0.5f);
			transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
			if (!(timeFollowing < 0.5f))
			{
				PlayerLogic.Player.EatFood(FoodValue, resourceType);
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
	public void StartFollowingPlayer()
	{
		RectTransform rectTransform = resourceType switch
		{
			ResourceType.Health => foodController.VitalEssenceUITarget, 
			ResourceType.Mana => foodController.MagicEssenceUITarget, 
			ResourceType.Essence => foodController.GoldEssenceUITarget, 
			ResourceType.SinfulOffering => foodController.SinfulEssenceUITarget, 
			_ => throw new ArgumentOutOfRangeException("resourceType", resourceType, null), 
		};
		Camera playerCam = PlayerLogic.Player.PlayerCam;
		transform.SetParent(playerCam.transform, worldPositionStays: true);
		Transform[] componentsInChildren = GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = LayerUtility.PlayerLayer;
		}
		Vector3 position = rectTransform.position;
		// The icon's position is used as a screen point at the near clip plane. The target is the
		// point on the ray through it at the serialized offset, stored in camera-local space
		// because the pickup is now the camera's child.
		position.z = playerCam.nearClipPlane;
		Ray ray = playerCam.ScreenPointToRay(position);
		Vector3 point = ray.GetPoint(foodController.EssenceUITargetCameraOffset);
		targetPos = playerCam.transform.InverseTransformPoint(point);
		followPlayer = true;
		startPos = transform.localPosition;
		startScale = transform.localScale;
		if ((bool)myCollider)
		{
			myCollider.enabled = false;
		}
	}
	/// <summary>
	/// Unlike StartFollowingPlayer, this ignores repeat calls and keeps the current parent, so
	/// target is local to that parent.
	/// </summary>
	public void StartFollowingPlayerLocal(Vector3 target)
	{
		if (!followPlayer)
		{
			followPlayer = true;
			startPos = transform.localPosition;
			startScale = transform.localScale;
			targetPos = target;
			if ((bool)myCollider)
			{
				myCollider.enabled = false;
			}
		}
	}
}
