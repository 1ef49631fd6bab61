/*
 * Drives a progress screen. When activated it collects the ProgressBlock components under four
 * area parents, asks every block to mark its progress, and fills in the play time and a difficulty
 * label; when deactivated it only hides the canvas. The static Activate and CloseArea forward to
 * the singleton instance only when one exists. CloseArea turns on blocker objects that cover the
 * later lettered sections of an area.
 */
using UnityEngine;
using TMPro;

namespace UI
{
	public class ProgressUI : ProtectedSingletonBehavior<ProgressUI>
	{
		public GameObject CanvasRoot;
		public TextMeshProUGUI DifficultyText;
		public ProgressBlock mawProgressBlock;
		public ProgressBlock trialEndProgressBlock;
		public ProgressBlock[] homeProgressBlocks;
		public GameObject DungeonBlockerB;
		public GameObject DungeonBlockerC;
		public GameObject CaveBlockerB;
		public GameObject CaveBlockerC;
		public GameObject ForestBlockerB;
		public GameObject ForestBlockerC;

		public TextMeshProUGUI TimeText;

		public Transform dungeonProgressBlockParent;
		public Transform caveProgressBlockParent;
		public Transform forestProgressBlockParent;
		public Transform trialProgressBlockParent;
		
		private ProgressBlock[] dungeonProgressBlocks;
		private ProgressBlock[] caveProgressBlocks;
		private ProgressBlock[] forestProgressBlocks;
		private ProgressBlock[] trialProgressBlocks;

		/// <summary>
		/// True only when an instance exists and its canvas root is active in the hierarchy.
		/// </summary>
		public static bool Active => Instance && Instance.CanvasRoot.activeInHierarchy;
	
		public static void Activate(bool activate)
		{
			if (Instance)
			{
				Instance.DoActivate(activate);
			}
		}
		
		private void DoActivate(bool activate)
		{
			// Each block refreshes its own marking; every array passed in, including the
			// inspector-set homeProgressBlocks, must be non-null or the foreach throws.
			void ProcessBlocks(ProgressBlock[] blocks)
			{
				foreach (ProgressBlock progressBlock in blocks)
				{
					progressBlock.MarkProgress();
				}
			}
			
			if (!activate)
			{
				CanvasRoot.SetActive(false);
				return;
			}
			
			CanvasRoot.SetActive(true);
			TooltipUI.SetTooltip(null);
			
			// The child lookups run once, on the first activation, and are then cached, so blocks
			// added under these parents later are not picked up.
			if (dungeonProgressBlocks == null)
			{
				dungeonProgressBlocks = dungeonProgressBlockParent.GetComponentsInChildren<ProgressBlock>();
			}
			
			if (caveProgressBlocks == null)
			{
				caveProgressBlocks = caveProgressBlockParent.GetComponentsInChildren<ProgressBlock>();
			}
			
			if (forestProgressBlocks == null)
			{
				forestProgressBlocks = forestProgressBlockParent.GetComponentsInChildren<ProgressBlock>();
			}
			
			if (trialProgressBlocks == null)
			{
				trialProgressBlocks = trialProgressBlockParent.GetComponentsInChildren<ProgressBlock>();
			}
	
			TimeText.text = GameOverUI.GetCurrentTimeUIText();

			ProcessBlocks(dungeonProgressBlocks);
			ProcessBlocks(caveProgressBlocks);
			ProcessBlocks(forestProgressBlocks);
			ProcessBlocks(trialProgressBlocks);
			ProcessBlocks(homeProgressBlocks);
			
			trialEndProgressBlock.MarkProgress();
			mawProgressBlock.MarkProgress();
			
			int round = Global.SessionProgressData.CurrentRound;
			
			// Round 1 shows no number, while round 3 yields a label ending in " 3".
			string roundString = round > 1 ? $"{round}" : string.Empty;
			
			// Hard mode picks the red-tinted label and returns early; otherwise, including when
			// Global does not exist, the light blue label is used.
			if (Global.Exists && Global.HardMode)
			{
				DifficultyText.text = $"<color=#FF7255>Path of Torment {roundString}";
				return;
			}
			
			DifficultyText.text = $"<color=lightblue>Path of Absolution {roundString}";
		}
		
		public static void CloseArea(LevelProgressKey.AreaLevelType levelType, LevelProgressKey.AreaLetterType? letterTypeOverride = null)
		{
			if (Instance)
			{
				Instance.DoCloseArea(levelType, letterTypeOverride);
			}
		}
		
		private void DoCloseArea(LevelProgressKey.AreaLevelType levelType, LevelProgressKey.AreaLetterType? letterTypeOverride = null)
		{
			// With no override, the number of completed areas is cast directly to the letter enum,
			// so that enum's order must follow the completion count.
			LevelProgressKey.AreaLetterType letterType = letterTypeOverride ?? (LevelProgressKey.AreaLetterType)GameSession.AreasCompleted;
			
			switch (levelType)
			{
				case LevelProgressKey.AreaLevelType.Dungeon:
				{
					// Letter A turns on both the B and C blockers, B turns on only C, and any
					// other letter changes nothing; this class only ever turns blockers on.
					switch (letterType)
					{
						case LevelProgressKey.AreaLetterType.A:
						{
							DungeonBlockerB.SetActive(true);
							DungeonBlockerC.SetActive(true);
							break;
						}
						case LevelProgressKey.AreaLetterType.B:
						{
							DungeonBlockerC.SetActive(true);
							break;
						}
					}

					break;
				}
				case LevelProgressKey.AreaLevelType.Cave:
				{
					switch (letterType)
					{
						case LevelProgressKey.AreaLetterType.A:
						{
							CaveBlockerB.SetActive(true);
							CaveBlockerC.SetActive(true);
							break;
						}
						case LevelProgressKey.AreaLetterType.B:
						{
							CaveBlockerC.SetActive(true);
							break;
						}
					}

					break;
				}
				case LevelProgressKey.AreaLevelType.Forest:
				{
					switch (letterType)
					{
						case LevelProgressKey.AreaLetterType.A:
						{
							ForestBlockerB.SetActive(true);
							ForestBlockerC.SetActive(true);
							break;
						}
						case LevelProgressKey.AreaLetterType.B:
						{
							ForestBlockerC.SetActive(true);
							break;
						}
					}

					break;
				}
			}
		}
	}
}
