/*
 * Retries a caller-supplied action with growing delays until the caller reports success or a
 * repetition limit is reached. Start runs the action at once with attempt number 0; each Failed
 * call then schedules the next attempt on a Sequence after the current delay and multiplies that
 * delay.
 */
using System;
using AlreNor.Services;
using AlreNor.Services.DevTools;
using AlreNor.Tools;
using UnityEngine;

namespace AlreNor.Tools.Class{
	public class ExponentialBackOff {

		Action<int> _actionToRepeat;

		float _initialTimeToWait;
		float _multiplicator;
		float _currentDelay;

		bool _hasSucceded = false;
		int _nbRepeated;
		int _maximumRepetition;
		bool _hasFailed = false;

		Sequence _currentSequence;

		public ExponentialBackOff(Action<int> actionToRepeat, float initialTimeToWait, float multiplicator, int maximumRepetition = int.MaxValue) {
			_actionToRepeat = actionToRepeat;
			_multiplicator = multiplicator;
			_maximumRepetition = maximumRepetition;
			_initialTimeToWait = initialTimeToWait;

			Reset();
		}

		public bool HasFailed => _hasFailed;
		public bool HasSucceded => _hasSucceded;
		/// <summary>
		/// Reset sets the succeeded flag, so this is false until Start is called.
		/// </summary>
		public bool IsPending => !HasSucceded && !HasFailed;

		public float CurrentDelay => _currentDelay;

		public void Start() {
			Reset();
			_hasSucceded = false;
			_actionToRepeat(_nbRepeated);
		}

		public void Failed() {
			_hasSucceded = false;

			_nbRepeated++;
			// The limit counts the first attempt too: with a maximum of 3, the third Failed sets
			// the failed state and schedules nothing.
			if(_nbRepeated >= _maximumRepetition) {
				_hasFailed = true;
				return;
			}

			if(_currentSequence != null && _currentSequence.IsRunning) {
				_currentSequence.StopNow();
			}

			_currentSequence = Sequence.Create()
				.AddDelay(_currentDelay)
				.AddAction(() => {
					_actionToRepeat(_nbRepeated);
				});

			_currentSequence.Run(0f);
			// With an initial wait of 1 and a multiplicator of 2, retries wait 1, 2, then 4.
			_currentDelay *= _multiplicator;
		}

		public void Succeded() {
			_hasSucceded = true;
			_hasFailed = false;
			_currentDelay = _initialTimeToWait;
		}

		public void Reset() {
			if(_currentSequence != null && _currentSequence.IsRunning) {
				_currentSequence.StopNow();
			}

			_hasSucceded = true;
			_hasFailed = false;
			_currentDelay = _initialTimeToWait;
			_nbRepeated = 0;
		}
	}
}
