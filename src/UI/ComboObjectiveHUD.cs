/*
 * Shows the chosen combo objective on a HUD panel and counts how often its priority combo is
 * performed. It can also pick combos at random. ProcessAwake builds the random pool from
 * ComboGroupings and subscribes to PlayerCombos events. Those events refresh the combo text and
 * tint and bounce the icon when the priority combo lands. In shuffle mode a valid grouping is
 * drawn from a shuffled working list. Update draws a new one once the current grouping stops being
 * valid. While the move prompts are shown, the panel can be dragged vertically with the pointer or
 * navigation input. Its y position and an icon display toggle are stored in PlayerPrefs. Static
 * wrappers do nothing when no instance exists.
 */
using System.Collections.Generic;
using PlayerLogic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UI
{
	public class ComboObjectiveHUD : ProtectedSingletonBehavior<ComboObjectiveHUD>
	{
		public Canvas Canvas;
		public PlayerComboData ComboData;

		public ComboGrouping[] ComboGroupings;
		public ComboReward[] ComboRewards;
		public ComboReward[] HighComboRewards;

		public TextMeshProUGUI HUDText, CombosExecutedText, CombosRewardText;
		public Image ObjectiveIcon, CombosExecutedBar, ComboRewardIcon;
		public RectTransform MoveableRectTransform, MoveableRectConstraint;
		public GameObject Root, ShuffleCombosIndicator, ComboRewardRoot, MoveUpButtonPrompt, MoveDownButtonPrompt, SelectHighlight;
		public MortalSelectable MortalSelectable;
		public InputActionReference NavigationInputAction;
		public ScaleBounce IconScaleBounce, ComboExecutedScaleBounce;
		public Color HighlightColor;

		/// <summary>
		/// Grouping picked by shuffle mode. It is null when shuffle is off or when no grouping was
		/// valid, and Update only re-picks while it is non-null.
		/// </summary>
		private ComboGrouping currentGrouping;

		public static int CombosExecutedTotal
		{
			get
			{
				if (!Instance) { return 0; }
				return Instance.combosExecutedTotal;
			}
		}

		public static bool ShuffleCombos
		{
			get { return Instance && Instance.shuffleCombos; }
		}

		/// <summary>
		/// Activate(null) clears ComboData, so this turns false and the HUD root is hidden.
		/// </summary>
		public static bool Active
		{
			get
			{
				return Instance && Instance.ComboData;
			}
		}

		public static Selectable Selectable
		{
			get
			{
				if (!Instance) { return null; }
				return Instance.MortalSelectable.MySelectable;
			}
		}

		public static bool MatchesActiveCombo(PlayerComboData comboData)
		{
			return Instance && Instance.ComboData == comboData;
		}

		/// <summary>
		/// Defaults to on when the key was never written; once stored, only the value 1 counts as
		/// on.
		/// </summary>
		private static bool ComboIconToggle
		{
			get { return !PlayerPrefs.HasKey(ComboIconToggleKey) || PlayerPrefs.GetInt(ComboIconToggleKey) == 1; }
		}

		/// <summary>
		/// The available list is filled once in ProcessAwake. The current list is the working copy
		/// that loses groupings as their repeats run out and is rebuilt from the available list.
		/// </summary>
		private readonly List<ComboGrouping> availableShuffleComboGroupings = new List<ComboGrouping>();
		private readonly List<ComboGrouping> currentShuffleComboGroupings = new List<ComboGrouping>();

		private int combosExecutedTotal;
		/// <summary>
		/// -1 means no pointer press is being timed.
		/// </summary>
		private float pointerDownTimestamp = -1f;
		private bool pointerWasDown;

		private bool shuffleCombos;

		private const string ComboHUDPositionKey = "ComboHUDPosition", ComboIconToggleKey = "ComboHUDIconToggle";

		protected override void ProcessAwake()
		{
			// Hiding the prompts also clears the select highlight, so the panel starts unselected.
			ActivateMoveButtonPrompts(false);

			Activate(ComboData);

			PlayerCombos.AddComboActionEvent += OnAddComboAction;
			PlayerCombos.ClearComboActionsEvent += OnClearComboActions;
			ColorPaletteTab.ColorPaletteChangedEvent += OnColorPaletteChanged;

			foreach (ComboGrouping combo in ComboGroupings)
			{
				// Stalker players never get groupings that contain a whirlwind action in the
				// random pool.
				if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Stalker && combo.HasWhirlwindAction()) { continue; }
				availableShuffleComboGroupings.Add(combo);
			}
		}

		protected override void ProcessDestroy()
		{
			PlayerCombos.AddComboActionEvent -= OnAddComboAction;
			PlayerCombos.ClearComboActionsEvent -= OnClearComboActions;
			ColorPaletteTab.ColorPaletteChangedEvent -= OnColorPaletteChanged;
		}

		private void Update()
		{
			if (shuffleCombos)
			{
				CheckIfComboIsStillValid();
			}

			// Dragging and navigation only move the panel while both move prompts are visible.
			if (MoveableRectTransform.gameObject.activeInHierarchy && MoveUpButtonPrompt.activeInHierarchy && MoveDownButtonPrompt.activeInHierarchy)
			{
				ProcessInput();
			}

			return;

			void CheckIfComboIsStillValid()
			{
				// Re-picks only when shuffle has a current grouping that has become invalid. The
				// pick calls Activate, which rebuilds the text.
				if (!ComboData || currentGrouping == null || currentGrouping.IsValid()) { return; } // The current combo is still valid

				ActivateShuffleCombos(true);

				HUDText.text = ComboData.GetComboText(ComboIconToggle, HighlightColor);
			}
		}

		private void OnColorPaletteChanged()
		{
			if (ComboData)
			{
				HUDText.text = ComboData.GetComboText(ComboIconToggle, HighlightColor);
			}
		}

		private void ToggleComboIconState()
		{
			// Flips the stored preference; the getter then reads the new value when the text is
			// rebuilt.
			bool enableComboIconState = !ComboIconToggle;
			PlayerPrefs.SetInt(ComboIconToggleKey, enableComboIconState ? 1 : 0);

			HUDText.text = ComboData.GetComboText(ComboIconToggle, HighlightColor);
		}

		/// <summary>
		/// X is forced to 0 and y is clamped to the constraint rect's local range, e.g. yMin -100,
		/// yMax 100 turns 150 into 100.
		/// </summary>
		private void ClampMoveableRectPos(float y)
		{
			Rect rect = MoveableRectConstraint.rect;
			y = Mathf.Clamp(y, rect.yMin, rect.yMax);
			MoveableRectTransform.anchoredPosition = new Vector2(0f, y);
		}

		public static void Activate(PlayerComboData comboData)
		{
			if (Instance)
			{
				Instance.DoActivate(comboData);
			}
		}

		private void DoActivate(PlayerComboData comboData)
		{
			// Unity's object-to-bool conversion hides the root when comboData is null. Navigation
			// is updated before the early return, so clearing also refreshes it.
			Root.SetActive(comboData);
			ComboData = comboData;
			ComboListUI.UpdateMainMenuNavigation();

			if (!comboData) { return; }

			HUDText.text = comboData.GetComboText(ComboIconToggle, HighlightColor);

			ObjectiveIcon.sprite = comboData.GetIcon();
			ObjectiveIcon.color = Color.white;
			IconScaleBounce.enabled = false;

			// Reapplies the saved y through the same clamp, so a stored value outside the current
			// constraint is pulled back in range.
			if (PlayerPrefs.HasKey(ComboHUDPositionKey))
			{
				ClampMoveableRectPos(PlayerPrefs.GetFloat(ComboHUDPositionKey));
			}
		}

		public static void ActivateShuffleCombos(bool activate)
		{
			if (Instance)
			{
				Instance.DoActivateShuffleCombos(activate);
			}
		}

		private void DoActivateShuffleCombos(bool activate)
		{
			shuffleCombos = activate;
			ShuffleCombosIndicator.SetActive(activate);
			currentGrouping = null;

			if (!activate) { return; } // We no longer shuffle combos

			// Stays true when no grouping in the working list is valid, including the empty list
			// on the first call. In that case the list is rebuilt from the pool and every repeat
			// counter is reset.
			bool repeatablesValid = true;
			foreach (ComboGrouping grouping in currentShuffleComboGroupings)
			{
				if (grouping.IsValid()) { repeatablesValid = false; break; }
			}

			if (repeatablesValid)
			{
				currentShuffleComboGroupings.Clear();
				currentShuffleComboGroupings.AddRange(availableShuffleComboGroupings);
				currentShuffleComboGroupings.Shuffle();

				foreach (var grouping in currentShuffleComboGroupings)
				{
					grouping.RepeatsRemaining = grouping.Repeats;
				}
			}

			// Reshuffled on every pick, so the first valid grouping found differs between calls
			// even without a rebuild.
			currentShuffleComboGroupings.Shuffle();

			foreach (ComboGrouping grouping in currentShuffleComboGroupings)
			{
				if (grouping.IsValid())
				{
					currentGrouping = grouping;
					break;
				}
			}

			if (currentGrouping == null)
			{
				Debug.LogWarning("No valid combo grouping!");
				return;
			}

			// A grouping already at or below zero repeats is dropped from the working list but
			// still used this time. With Repeats 1, the first pick takes it from 1 to 0, and the
			// second pick removes it and leaves -1.
			if (currentGrouping.RepeatsRemaining < 1)
			{
				currentShuffleComboGroupings.Remove(currentGrouping);
			}

			currentGrouping.RepeatsRemaining--;

			Activate(currentGrouping.ComboData);
		}

		public static void SetDurationFill(float fill)
		{
			if (Instance)
			{
				Instance.DoSetDurationFill(fill);
			}
		}

		private void DoSetDurationFill(float fill)
		{
			// The bar appears only after at least one combo was counted and while the fill is
			// positive.
			CombosExecutedBar.gameObject.SetActive(combosExecutedTotal > 0 && fill > 0f);
			CombosExecutedBar.fillAmount = fill;
		}

		public static void ResetCombosExecuted()
		{
			if (Instance)
			{
				Instance.combosExecutedTotal = 0;
			}

			SetDurationFill(0f);
		}

		[ContextMenu("Refresh")]
		private void Refresh()
		{
			Activate(ComboData);
		}

		private void OnAddComboAction(ComboAction comboAction)
		{
			if (!Root || !Root.activeInHierarchy || ComboData == null) { return; }

			// Passes whether shuffle mode is off. A true result tints and bounces the icon and
			// adds one to the executed count.
			bool priorityComboPerformed = PlayerCombos.PriorityComboPerformed(ComboData, !shuffleCombos);
			ObjectiveIcon.color = priorityComboPerformed ? HighlightColor : Color.white;
			IconScaleBounce.enabled = priorityComboPerformed;

			if (priorityComboPerformed)
			{
				combosExecutedTotal++;
			}

			HUDText.text = ComboData.GetComboText(ComboIconToggle, HighlightColor);
		}

		private void OnClearComboActions()
		{
			if (!Root || !Root.activeInHierarchy || ComboData == null) { return; }

			HUDText.text = ComboData.GetComboText(ComboIconToggle);

			ObjectiveIcon.color = Color.white;
			IconScaleBounce.enabled = false;
		}

		public static void EnableCanvas(bool enable)
		{
			if (Instance) { Instance.Canvas.enabled = enable; }
		}

		public static void ActivateMoveButtonPrompts(bool activate)
		{
			if (Instance)
			{
				Instance.DoActivateMoveButtonPrompts(activate);
			}
		}

		private void DoActivateMoveButtonPrompts(bool activate)
		{
			MoveUpButtonPrompt.SetActive(activate);
			MoveDownButtonPrompt.SetActive(activate);

			if (!activate)
			{
				UnityEvent_SelectHUD(false);
			}
		}

		public void UnityEvent_SelectHUD(bool select)
		{
			SelectHighlight.gameObject.SetActive(select);
		}

		public void UnityEvent_ClickHUD()
		{
			// Gamepad and keyboard confirms toggle icons only while the panel is highlighted.
			// Mouse clicks are handled as short presses in ProcessInput.
			if (InputManager.CurrentInputType != InputManager.InputType.Mouse && SelectHighlight.gameObject.activeInHierarchy)
			{
				ToggleComboIconState();
			}
		}

		private void ProcessInput()
		{
			// Unscaled time keeps movement working while the game is paused, at 200 units per
			// second, about 3.3 per frame at 60 fps.
			float deltaMoveableRectY = Time.unscaledDeltaTime * 200f;

			float moveableRectY = MoveableRectTransform.anchoredPosition.y;

			bool savePosition = false;
			if (MortalSelectable.IsSelected)
			{
				Vector2 readValue = NavigationInputAction.action.ReadValue<Vector2>();
				MoveableRectTransform.anchoredPosition = readValue.y switch
				{
					> 0f => new Vector2(0f, moveableRectY + deltaMoveableRectY),
					< 0f => new Vector2(0f, moveableRectY - deltaMoveableRectY),
					_ => MoveableRectTransform.anchoredPosition
				};
			}

			if (MortalSelectable.IsPointerDown)
			{
				// Follows the pointer's screen position, then zeroes x so the drag stays vertical.
				MoveableRectTransform.position = Input.mousePosition;
				MoveableRectTransform.anchoredPosition = new Vector2(0f, MoveableRectTransform.anchoredPosition.y);

				pointerWasDown = true;

				if (pointerDownTimestamp < 0f)
				{
					pointerDownTimestamp = Time.unscaledTime;
				}
			}
			else
			{
				if (pointerWasDown)
				{
					savePosition = true;

					// A release within 0.25 s of the press counts as a tap and toggles icon
					// display; the position is still saved.
					if (Time.unscaledTime - pointerDownTimestamp < 0.25f)
					{
						ToggleComboIconState();
					}
				}

				pointerWasDown = false;
				pointerDownTimestamp = -1f;
			}

			// Clamping after both input paths keeps navigation and dragging inside the constraint.
			ClampMoveableRectPos(MoveableRectTransform.anchoredPosition.y);

			// Saves when navigation input is released while selected, or when a pointer press
			// ends.
			if ((MortalSelectable.IsSelected && NavigationInputAction.action.WasReleasedThisFrame()) || savePosition)
			{
				PlayerPrefs.SetFloat(ComboHUDPositionKey, moveableRectY);
			}
		}
	}

	[System.Serializable]
	public class ComboReward
	{
		public enum ComboRewardType
		{
			GoldEssence,
			HealthPotion,
			WizardOil,
			StatUpgrade
		}

		public int CombosExecuted;
		public Sprite RewardSprite;
		public ComboRewardType ComboCompletionReward;
	}
}
