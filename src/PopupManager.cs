/*
 * Queues popups and 2048 card visualisations so only one is on screen at a time. Each Show method
 * configures its panel and shows it at once only when both queues are empty. It then records the
 * panel in PendingPopups, or the card in PendingVisualization. Panels call OnHide and cards call
 * OnComplete when done, which removes them and runs CheckQueue. CheckQueue gives visualisations
 * priority, picks the next popup by type, and raises OnPopupsCleared when nothing is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : Singleton<PopupManager> 
{
	[Header("References")]
	public LevelUpPanel LevelUpPanel;
	public ThemeUnlockPanel ThemeUnlockPanel;
	public PowerUpPanel PowerUpPanel;
	public InteractiveTutorialPanel InteractiveTutorialPanel;
	public ChallengesPopupPanel ChallengePopupPanel;

	[Header("Settings")]
	public bool EnableDefaultThemePopups = false;
	public bool EnableLevelUpPopups = true;

	[Header("Only for System use:")]
	public bool IsPaused = false;
	/// <summary>
	/// These lists also hold the item currently on screen, which leaves only through OnHide or
	/// OnComplete.
	/// </summary>
	public List<Popup> PendingPopups;
	public List<Card> PendingVisualization;
	public List<Theme> PendingThemes;

	public static Action OnPopupsCleared;

	private Card visualizeCard;
	private Theme theme;

	/// <summary>
	/// Pausing is allowed only when no popup is queued or showing; visualisations are not counted.
	/// </summary>
	public bool CanPause { get { return PendingPopups.Count == 0; } }

	private void Awake()
	{
		// CheckQueue finds panels by these Type values.
		LevelUpPanel.Type = PopupType.LevelUp;
		PowerUpPanel.Type = PopupType.PowerUP;
		ThemeUnlockPanel.Type = PopupType.ThemeUnlock;
		ChallengePopupPanel.Type = PopupType.Challenge;

		GUIMan.OnPause += OnPause;
	}

	private void OnDisable()
	{
		GUIMan.OnPause -= OnPause;
	}

	private void Update()
	{
	}

	public void ShowLevelUpPanel(CardType type, bool showAdAfter = false) 
	{
		if(EnableLevelUpPopups)
		{
			LevelUpPanel.SetData(type, showAdAfter);	
			// The panel is added whether shown or deferred, so the visible one stays listed until
			// its Hide calls OnHide.
			if(PendingPopups.Count == 0 && PendingVisualization.Count == 0)
			{
				LevelUpPanel.Show();
			}
			PendingPopups.Add(LevelUpPanel);
		}
	}

	public void ShowPowerupPanel(CardType type)
	{
		PowerUpPanel.PowerUpType = type;
		if(PendingPopups.Count == 0 && PendingVisualization.Count == 0)
		{
			PowerUpPanel.Show();
		}
		PendingPopups.Add(PowerUpPanel);
	}

	public void ShowVisual2048(Card card)
	{
		card.DeactivateBox();
		if(PendingPopups.Count == 0 && PendingVisualization.Count == 0)
		{
			card.Visualize2048();
		}
		PendingVisualization.Add(card);
	}

	public void ShowThemeUnlockPanel(Theme theme)
	{
		ThemeUnlockPanel.Set(theme);
		if(PendingPopups.Count == 0 && PendingVisualization.Count == 0)
		{
			// Each theme is kept in PendingThemes because the single panel holds only the last Set
			// theme; CheckQueue re-Sets from the front and ThemeUnlockPanel.Hide removes it.
			PendingThemes.Add(theme);
			PendingPopups.Add(ThemeUnlockPanel);
			ThemeUnlockPanel.Show();
		}
		else
		{
			PendingThemes.Add(theme);
			PendingPopups.Add(ThemeUnlockPanel);
		}
	}

	public void ShowChallengePanel(Challenge challenge){
		ChallengePopupPanel.SetChallenge(challenge);
		// A challenge shown immediately is not added to PendingPopups; only a deferred one is.
		if(PendingPopups.Count == 0 && PendingVisualization.Count == 0) {
			ChallengePopupPanel.Show();
		} else {
			PendingPopups.Add(ChallengePopupPanel);
		}
	}

	public void ShowInteractiveTutorial(TutorialType type)
	{
		InteractiveTutorialPanel.Set(type);
		// Tutorials also wait while the game is paused; OnPause reruns CheckQueue on resume.
		if(PendingPopups.Count == 0 && PendingVisualization.Count == 0 && !IsPaused)
		{
			InteractiveTutorialPanel.Show();
		}
		PendingPopups.Add(InteractiveTutorialPanel);
	}

	/// <summary>
	/// Called when a card visualisation ends; a null card only re-checks the queue.
	/// </summary>
	public void OnComplete(Card card)
	{
		if(card != null)
		{
			if(PendingVisualization.Contains(card))
			{
				PendingVisualization.Remove(card);
			}		
		}
		CheckQueue();
	}

	public void OnHide(Popup popup)
	{
		if(PendingPopups.Contains(popup))
		{
			Debug.Log("Removing: " + popup);
			PendingPopups.Remove(popup);
		}
		CheckQueue();
	}

	public void CheckQueue()
	{
		// Visualisations always run before popups, one at a time from the front of the list.
		if(PendingVisualization.Count > 0)
		{
			PendingVisualization[0].Visualize2048();
		}
		else
		{
			if(PendingPopups.Count > 0)
			{
				// Popups are picked by type, not arrival order: level-up, then theme unlock, then
				// power-up, then tutorial, then challenge. For example, a queue of [PowerUp, LevelUp] shows
				// LevelUp first.
				if(PendingPopups.Find((p)=>p.Type == PopupType.LevelUp) != null)
				{
					LevelUpPanel.Show();
				}
				else if(PendingPopups.Find((p)=>p.Type == PopupType.ThemeUnlock) != null)
				{
					if(PendingThemes.Count >0)
					{
						ThemeUnlockPanel.Set(PendingThemes[0]);	
					}
					ThemeUnlockPanel.Show();
				}
				else if(PendingPopups.Find((p)=>p.Type == PopupType.PowerUP) != null)
				{
					PowerUpPanel.Show();
				}
				else if(PendingPopups.Find((p)=>p.Type == PopupType.InteractiveTutorial) != null)
				{
					InteractiveTutorialPanel.Show();
				}
				else if(PendingPopups.Find((p)=>p.Type == PopupType.Challenge) != null)
				{
					ChallengePopupPanel.Show();
				}
			}
			else
			{
				// Reached only when both queues are empty.
				if(OnPopupsCleared != null)
				{
					OnPopupsCleared();	
				}
			}
		}
	}

	private void OnPause(bool paused)
	{
		IsPaused = paused;
		if(!IsPaused)
		{
			CheckQueue();
		}
	}
}
