/*
 * Tracks a streak of perfect landings as an index into _perfectMultipliers, driven by global game
 * events. Each validated landing is tested against angle and speed-loss limits. A perfect landing
 * advances the index, capped at the last entry, then shows the matching text and vibrates at the
 * maximum. Any other landing, or a death, dispatches the non-perfect event and resets the index to
 * 0. Start may replace the angle limit based on the player cohort, and GetMultiplier exposes the
 * current value.
 */
using UnityEngine;
using Events;
using System;
using UnityEngine.UI;
using Gameplay;

namespace Gameplay.Perfect
{
	public class PerfectMonitor : MonoBehaviour
	{
		[SerializeField]
		private int[] _perfectMultipliers;
		[SerializeField]
		private GameObject[] _perfectTexts;
		[SerializeField]
		private float _maxAngleForPerfect;
		[SerializeField]
		private float _maxSpeedLossForPerfect;
		[Header("Intermediate 1 A/B Test Values")]
		[SerializeField]
		private float _maxAngleForPerfectIntermediate1;
		[Header("Intermediate 2 A/B Test Values")]
		[SerializeField]
		private float _maxAngleForPerfectIntermediate2;

		private int _perfectMultiplierIndex;

		private void Awake()
		{
			GameEvents.AddListener("DeathEvent", ResetPerfectMultiplier);
			GameEvents.AddListener("LandingValidatedEvent", LandingValidated);
			// This dispatches NON_PERFECT_LANDING once at startup. With the index at 0, EXIT_MAX
			// is sent only if the array has a single entry.
			ResetPerfectMultiplier(null);
		}

		private void Start() {
			if (VoodooSauce.GetPlayerCohort() == "Intermediate Mode 1") {
				_maxAngleForPerfect = _maxAngleForPerfectIntermediate1;
			} else if (VoodooSauce.GetPlayerCohort() == "Intermediate Mode 2") {
				_maxAngleForPerfect = _maxAngleForPerfectIntermediate2;
			}
		}

		private void LandingValidated(Event e)
		{
			Landing landing = ((LandingValidatedEvent)e).Landing;
			landing.ComputePerfectLanding(_maxAngleForPerfect, _maxSpeedLossForPerfect);

			if (landing.IsPerfect())
			{
				GameEvents.DispatchEvent(new PerfectEvent("PerfectEvent.PERFECT_LANDING"));
				IncrementPerfectMultiplier();
				DisplayPerfect(_perfectMultiplierIndex);

				// The check happens after the increment, so every perfect landing at the maximum
				// vibrates, not only the one that reaches it.
				if (IsMaxPerfect())
					Misc.VibrationUtils.Vibrate();
			}
			else
				ResetPerfectMultiplier(null);
		}

		private void ResetPerfectMultiplier(Event e)
		{
			GameEvents.DispatchEvent(new PerfectEvent(PerfectEvent.NON_PERFECT_LANDING));

			//if current multiplier is max multiplier
			if (IsMaxPerfectMultiplier(_perfectMultiplierIndex))
				GameEvents.DispatchEvent(new PerfectEvent("PerfectEvent.EXIT_MAX"));

			_perfectMultiplierIndex = 0;
		}

		private void IncrementPerfectMultiplier()
		{
			// With multipliers {1,2,3}, index 2 stays 2. ENTER_MAX fires only on the step from 1
			// to 2, never on repeats at the maximum.
			int nextMultiplierIndex = Mathf.Min(_perfectMultiplierIndex + 1, _perfectMultipliers.Length - 1);

			//if next multiplier is max multiplier
			if (!IsMaxPerfectMultiplier(_perfectMultiplierIndex) && IsMaxPerfectMultiplier(nextMultiplierIndex))
				GameEvents.DispatchEvent(new PerfectEvent("PerfectEvent.ENTER_MAX"));

			_perfectMultiplierIndex = nextMultiplierIndex;
		}

		private bool IsMaxPerfectMultiplier(int multiplierIndex)
		{
			return multiplierIndex == _perfectMultipliers.Length - 1;
		}

		private void DisplayPerfect(int perfectMultiplierIndex)
		{
			if (perfectMultiplierIndex > 0)
			{
				// Index 0 has no text, so texts are offset by one and _perfectTexts needs at least
				// Length-1 entries.
				GameObject targetPerfect = _perfectTexts[perfectMultiplierIndex - 1];
				// The newline check appends the multiplier only once, for example "\nX3" for index
				// 2 of {1,2,3}, however often the text is triggered.
				if (!targetPerfect.GetComponent<Text>().text.Contains("\n"))
				{
					Text target = targetPerfect.GetComponent<Text>();
					target.text += "\nX" + _perfectMultipliers[perfectMultiplierIndex];
				}
				targetPerfect.GetComponent<Animator>().SetTrigger("PerfectTrigger");
			}
		}

		public int GetMultiplier()
		{
			return _perfectMultipliers[_perfectMultiplierIndex];
		}

		public bool IsMaxPerfect()
		{
			return IsMaxPerfectMultiplier(_perfectMultiplierIndex);
		}

		private void OnDestroy()
		{
			GameEvents.RemoveListener("DeathEvent", ResetPerfectMultiplier);
			GameEvents.RemoveListener("LandingValidatedEvent", LandingValidated);
		}
	}
}
