/*
 * Each tab stands for one PlayerComboData, or for shuffle mode when ComboData is null. Confirming
 * a tab toggles that choice on ComboObjectiveHUD and records it in PlayerPrefs as the combo asset
 * name or a fixed shuffle value. Clearing the choice stores an empty string. A static event clears
 * the confirm highlight on every enabled tab before the confirmed tab sets its own.
 */
using PlayerLogic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ComboTab : MonoBehaviour
	{
		public Selectable MySelectable;
		public GameObject TooltipParent;
		public TextMeshProUGUI TooltipText;
		public TextMeshProUGUI ComboName;
		public Image ComboIcon;
		public Image SelectHighlight, ConfirmHighlight;

		public PlayerComboData ComboData;
		bool ComboShuffleTab => ComboData == null;

		public const string SelectedComboTabKey = "SelectedComboTab";
		private const string ComboShuffleSelectedKeyValue = "Shuffle Combos";

		/// <summary>
		/// Starts as an empty handler so invoking it never hits null. StaticInit resets it at
		/// subsystem registration so handlers from an earlier play session are dropped.
		/// </summary>
		private static event System.Action<ComboTab> ConfirmTabEvent = _ => { };

		public bool IsSelectedTab()
		{
			string selectedTab = PlayerPrefs.HasKey(SelectedComboTabKey) ? PlayerPrefs.GetString(SelectedComboTabKey) : string.Empty;

			// A combo tab matches when the stored string equals its asset name; the shuffle tab
			// matches its fixed key value.
			return (ComboShuffleTab && selectedTab == ComboShuffleSelectedKeyValue) || (ComboData && selectedTab == ComboData.name);
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void StaticInit()
		{
			ConfirmTabEvent = _ => { };
		}

		private void OnEnable()
		{
			ConfirmTabEvent += OnConfirmTab;
		}

		private void OnDisable()
		{
			ConfirmTabEvent -= OnConfirmTab;

			SelectHighlight.gameObject.SetActive(false);
			ConfirmHighlight.gameObject.SetActive(false);
			TooltipParent.SetActive(false);
		}

		public void SetSelectHighlight(bool show)
		{
			SelectHighlight.gameObject.SetActive(show);

			TooltipParent.SetActive(show);
			// Only combo tabs rewrite the tooltip; the shuffle tab shows the parent with its
			// existing text.
			if (show && !ComboShuffleTab)
			{
				TooltipText.text = ComboData.GetComboListTooltip();
			}
		}

		public void ConfirmChoice()
		{
			// Fired first so every enabled tab, this one included, drops its confirm highlight
			// before the outcome below.
			ConfirmTabEvent(this);

			// Confirming the already active choice turns it off instead of re-selecting it.
			if (ComboShuffleTab)
			{
				if (ComboObjectiveHUD.ShuffleCombos)
				{
					ConfirmHighlight.gameObject.SetActive(false);
					ComboObjectiveHUD.Activate(null);
					ComboObjectiveHUD.ActivateShuffleCombos(false);
					PlayerPrefs.SetString(SelectedComboTabKey, string.Empty);
					return;
				}
			}
			else
			{
				if (ComboObjectiveHUD.MatchesActiveCombo(ComboData))
				{
					ConfirmHighlight.gameObject.SetActive(false);
					ComboObjectiveHUD.Activate(null);
					PlayerPrefs.SetString(SelectedComboTabKey, string.Empty);
					return;
				}
			}

			ConfirmHighlight.gameObject.SetActive(true);
			if (ComboShuffleTab)
			{
				PlayerPrefs.SetString(SelectedComboTabKey, ComboShuffleSelectedKeyValue);
				ComboObjectiveHUD.ActivateShuffleCombos(true);
			}
			else
			{
				PlayerPrefs.SetString(SelectedComboTabKey, ComboData.name);
				// Shuffle is turned off before activating, so the random pick cannot replace the
				// chosen combo.
				ComboObjectiveHUD.ActivateShuffleCombos(false);
				ComboObjectiveHUD.Activate(ComboData);
			}
		}

		public void SetComboData(PlayerComboData comboData)
		{
			ComboData = comboData;
			ComboName.text = comboData.name;
			ComboIcon.sprite = comboData.GetIcon();
		}

		private void OnConfirmTab(ComboTab c)
		{
			ConfirmHighlight.gameObject.SetActive(false);
		}
	}
}
