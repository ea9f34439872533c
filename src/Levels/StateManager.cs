/*
 * Cycles game entities between a chaos and an order state. While idle, FixedUpdate fills
 * StateProgress toward StateThreshold. Reaching it starts a transition that moves
 * TransitionProgress between 0 (the chaos end) and transitionThreshold (the order end) at one unit
 * per second of game time, and then goes idle again. UpdateState samples a pattern texture at an
 * entity's position, offsets the progress by it and swaps the entity once that point is passed.
 * Both progress setters raise events carrying a StateEventArgs snapshot, and each unpaused physics
 * step pushes progress and status to shader globals.
 */
using Game;
using UnityEngine;

namespace Levels
{
	public class StateManager : MonoBehaviour
	{
		public static StateManager inst;
		public LevelManager levelManager;

		/// <summary>
		/// At the default 20, StateProgress climbs from 0 to 100 in 5 seconds, which is the idle
		/// gap between transitions.
		/// </summary>
		public float stateProgressSpeed = 20f;

		private const float StateThreshold = 100f;
		
		[SerializeField] private Transition _transitionStatus = Transition.Inactive;
		/// <summary>
		/// TransitionProgress rests at 0 at the chaos end and at this value at the order end.
		/// </summary>
		[SerializeField, Tooltip("Threshold at which state of entity changes. Equals duration of transition process")]
		private float transitionThreshold = 5f;

		/// <summary>
		/// Makes the running transition head back toward the end it started from; FixedUpdate
		/// clears it whenever a transition finishes.
		/// </summary>
		private bool _reversed;
		
		[SerializeField] private float _stateProgress;
		public event System.EventHandler StateProgressChanged;
		
		private void OnStateProgressChanged(System.EventArgs e)
		{
			StateProgressChanged?.Invoke(this, e);
		}

		private float StateProgress
		{
			get => _stateProgress;
			set
			{
				_stateProgress = value;
				OnStateProgressChanged(new StateEventArgs(_stateProgress, StateThreshold, TransitionProgress, transitionThreshold));
			}
		}

		[SerializeField] private float _transitionProgress;
		public event System.EventHandler TransitionProgressChanged;
		
		private void OnTransitionProgressChanged(System.EventArgs e)
		{
			TransitionProgressChanged?.Invoke(this, e);
		}

		private float TransitionProgress
		{
			get => _transitionProgress;
			set
			{
				_transitionProgress = value;
				OnTransitionProgressChanged(new StateEventArgs(_stateProgress, StateThreshold, _transitionProgress, transitionThreshold));
			}
		}
		
		/// <summary>
		/// UpdateState reads the red channel as a per-position offset; during an Order transition,
		/// the blue channel decides whether red is inverted.
		/// </summary>
		[SerializeField, Tooltip("Texture which defines the transition pattern")] 
		private Texture2D _transitionTex;

		public Transition TransitionStatus => _transitionStatus;

		private bool _transitionPaused;
		private bool _singleTransition;

		private Vector2 _levelSize;

		private bool _firstTransitionBegun;

		public void Pause()
		{
			_transitionPaused = true;
			_singleTransition = false;
		}

		public void Unpause(bool singleTransition = false)
		{
			_transitionPaused = false;
			_singleTransition = singleTransition;
		}

		/// <summary>
		/// Puts TransitionProgress at the resting end for the given state and drops any running
		/// transition. With startWithTransition, StateProgress already sits at the threshold, so
		/// the next unpaused FixedUpdate starts a transition at once.
		/// </summary>
		public void Reset(GameEntity.State state, bool startWithTransition = false)
		{
			// Set progress to end state
			switch (state)
			{
				case GameEntity.State.Chaos:
					TransitionProgress = 0;
					break;
				case GameEntity.State.Order:
					TransitionProgress = transitionThreshold;
					break;
				default:
					Debug.LogError("Invalid State enum");
					break;
			}

			// Start with a transition or not
			if (startWithTransition)
			{
				StateProgress = StateThreshold;
			}
			else
			{
				StateProgress = 0;
			}

			_transitionStatus = Transition.Inactive;
		}

		/// <summary>
		/// From rest, a transition starts only when TransitionProgress sits exactly at the end
		/// opposite nextState. Mid-transition, it sets _reversed so the transition finishes at
		/// nextState: during a Chaos transition, asking for Order reverses it, while asking for
		/// Chaos keeps it heading forward.
		/// </summary>
		public void TriggerTransitionTo(GameEntity.State nextState)
		{
			switch (_transitionStatus)
			{
				case Transition.Inactive:
					if (TransitionProgress == (nextState == GameEntity.State.Chaos ? transitionThreshold : 0))
					{
						StateProgress = StateThreshold;
					}
					break;
				case Transition.Chaos:
					_reversed = (nextState == GameEntity.State.Order);
					break;
				case Transition.Order:
					_reversed = (nextState == GameEntity.State.Chaos);
					break;
			}
		}

		/// <summary>
		/// Starts a transition when idle and otherwise flips the direction of the running one, so
		/// two calls during a transition cancel out.
		/// </summary>
		public void TriggerTransition()
		{
			switch (_transitionStatus)
			{
				case Transition.Inactive:
					StateProgress = StateThreshold;
					break;
				case Transition.Chaos:
					_reversed = !_reversed;
					break;
				case Transition.Order:
					_reversed = !_reversed;
					break;
			}
		}

		public void UpdateState(GameEntity entity)
		{
			float v;
			if (_transitionTex == null)
			{
				Debug.LogWarning("Transition Texture not set");
				v = TransitionProgress;
			}
			else
			{
				var normPos = NormalizeLevelPosition(entity);
				var col = _transitionTex.GetPixelBilinear(normPos.x, normPos.y);
				
				if (_transitionStatus == Transition.Order && col.b < 0.9f)
				{
					col.r = 1 - col.r;
				}
				
				// Example with transitionThreshold 5: red 0.4 and progress 3 give 2 + 3 - 0.0001 =
				// 4.9999, which is below 5, while progress 3.1 gives 5.0999. At progress 0, even
				// red 1 gives 4.9999, so every position reads below the threshold at the chaos
				// end.
				v = col.r * transitionThreshold + Mathf.Min(TransitionProgress, transitionThreshold) - 0.0001f;
			}
			
			var entityState = GameEntity.State.Chaos;
			if (entity.invertedState)
				entityState = GameEntity.State.Order;

			// An entity in its base state (Chaos, or Order when invertedState is set) swaps once v
			// reaches the threshold; an entity in the other state swaps back once v drops below
			// it.
			if ((entity.state == entityState) ? v >= transitionThreshold : v < transitionThreshold) entity.SwapState();
		}

		/// <summary>
		/// Keeps the first instance as inst and destroys the GameObject of any later one. It then
		/// sends the threshold, the level size and a fixed TransitionOrder of 1 to all shaders.
		/// </summary>
		private void Awake()
		{
			if(inst==null)
			{
				inst = this;
			}
			else if (inst != this) {
				Destroy(gameObject);
			}

			levelManager = FindObjectOfType<LevelManager>();
			
			_levelSize = levelManager.floorSize * levelManager.floorTileSize;
			Shader.SetGlobalFloat("TransitionThreshold", transitionThreshold);
			Shader.SetGlobalVector("LevelSize", _levelSize);
			Shader.SetGlobalInteger("TransitionOrder", 1);
		}

		private void FixedUpdate()
		{
			if (!_transitionPaused)
			{
				switch (_transitionStatus)
				{
					case Transition.Order:
						if (_reversed)
						{
							// Each case takes one step and breaks while progress is still within
							// its bounds; the step that finds it past a bound falls through to the
							// finishing code.
							if (TransitionProgress >= 0)
							{
								TransitionProgress -= Time.fixedDeltaTime;
								break;
							}
						}
						else
						{
							if (TransitionProgress <= transitionThreshold)
							{
								TransitionProgress += Time.fixedDeltaTime;
								break;
							}
						}

						// Reached once progress passes the end; it is snapped back onto the exact
						// bound so the Approximately check below sees the resting value.
						_transitionStatus = Transition.Inactive;
						TransitionProgress = _reversed ? 0f : transitionThreshold;
						_reversed = false;

						if (!_firstTransitionBegun)
						{
							if (UI.IngameUIHandler.inst.tutorialLevelIndex == (SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel))
							{
								GamePause.instance.PauseGame();
								UI.IngameUIHandler.inst.OpenTutorialPopup(1);
							}

							_firstTransitionBegun = true;
						}

						if(_singleTransition)
						{
							Pause();
						}

						break;
					
					case Transition.Chaos:
						if (_reversed)
						{
							if (TransitionProgress <= transitionThreshold)
							{
								TransitionProgress += Time.fixedDeltaTime;
								break;
							}
						}
						else
						{
							if (TransitionProgress >= 0)
							{
								TransitionProgress -= Time.fixedDeltaTime;
								break;
							}
						}

						_transitionStatus = Transition.Inactive;
						TransitionProgress = _reversed ? transitionThreshold : 0f;
						_reversed = false;
						
						if (!_firstTransitionBegun)
						{
							if (UI.IngameUIHandler.inst.tutorialLevelIndex == (SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel))
							{
								GamePause.instance.PauseGame();
								UI.IngameUIHandler.inst.OpenTutorialPopup(1);
							}

							_firstTransitionBegun = true;
						}

						if(_singleTransition)
						{
							Pause();
						}

						break;
					
					case Transition.Inactive:
						StateProgress += stateProgressSpeed * Time.fixedDeltaTime;
						if (StateProgress >= StateThreshold)
						{
							// Direction depends on where progress rests: at the order end the next
							// transition heads to Chaos, and anywhere else it heads to Order.
							_transitionStatus = Mathf.Approximately(TransitionProgress, transitionThreshold)
								? Transition.Chaos
								: Transition.Order;
							// Writes the field directly, so restarting the idle timer raises no
							// StateProgressChanged event.
							_stateProgress = 0;

							// On the tutorial level, the first transition pauses the game and
							// opens popup 1. The level index comes from SettingsManager when one
							// exists, otherwise from LevelManager.
							if (!_firstTransitionBegun)
							{
								if (UI.IngameUIHandler.inst.tutorialLevelIndex == (SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel))
								{

									GamePause.instance.PauseGame();
									UI.IngameUIHandler.inst.OpenTutorialPopup(1);
								}

								_firstTransitionBegun = true;
							}
						}
						break;
				}
				
				Shader.SetGlobalFloat("TransitionProgress", TransitionProgress);
				// The status goes out as its enum integer, so shaders see Chaos 0, Order 1 and
				// Inactive 2.
				Shader.SetGlobalInteger("TransitionStatus", (int)_transitionStatus);
			}
		}

		/// <summary>
		/// Maps world x and z to 0–1 texture coordinates, treating the level as centered on the
		/// origin; with a 20-unit width, x = -10 gives 0, x = 0 gives 0.5 and x = 10 gives 1.
		/// </summary>
		private Vector2 NormalizeLevelPosition(GameEntity entity)
		{
			Vector2 size = LevelManager.inst.floorSize * LevelManager.inst.floorTileSize;
			var position = entity.transform.position;
			var pos = new Vector2((size.x/2 + position.x)/size.x,
				(size.y/2 + position.z)/size.y);
			return pos;
		}

		private Vector2Int CalcTexPosition(GameEntity entity)
		{
			var pos = new Vector2((_levelSize.x/2 + entity.transform.position.x)/_levelSize.x,
				(_levelSize.y/2 + entity.transform.position.z)/_levelSize.y);
			
			return new Vector2Int(Mathf.RoundToInt(pos.x * _transitionTex.width), Mathf.RoundToInt(pos.y * _transitionTex.height));
		}

		public enum Transition
		{
			Chaos,
			Order,
			Inactive
		}
	}

	public class StateEventArgs : System.EventArgs
	{
		public float StateProgress { get; }
		public float StateThreshold { get; }
		public float TransitionProgress { get; }
		public float TransitionThreshold { get; }

		public StateEventArgs(float stateProgress, float stateThreshold, float transitionProgress, float transitionThreshold)
		{
			StateProgress = stateProgress;
			StateThreshold = stateThreshold;
			TransitionProgress = transitionProgress;
			TransitionThreshold = transitionThreshold;
		}
	}
}
