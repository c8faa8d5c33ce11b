/*
 * Stable states are registered by name with an optional action and a step count. addState puts one
 * on top, runs its action, then applies the unstable rules, which can enter further states in a
 * chain. startState and goToStateWithoutAction restart without the action or the rules, and
 * doStepForState counts steps toward completion.
 */
using System.Collections.Generic;

namespace SELSALIO.Common
{
	// The current state is a set of stable states, the last one entered on top. An unstable state is a rule:
	// when all of its forward states are in the set and complete, its target state is entered.
	public class LGStateMachine : LGObject
	{
		private string m_name;
		private Dictionary<string, LGStableState> m_library;
		private List<KeyValuePair<List<LGStableState>, LGStableState>> m_unstables;
		private List<string> m_states;
		/// <summary>
		/// Step count of each state in the set, set to 1 when the state is put.
		/// </summary>
		private Dictionary<string, int> m_steps;

		public LGStateMachine(string name)
		{
			m_name = name;
			m_library = new Dictionary<string, LGStableState>();
			m_unstables = new List<KeyValuePair<List<LGStableState>, LGStableState>>();
			m_states = new List<string>();
			m_steps = new Dictionary<string, int>();
		}

		public void clear()
		{
			m_library.Clear();
			m_unstables.Clear();
			restartMachine();
		}

		public LGStableState addStableStateToLibrary(string name)
		{
			return addStableStateToLibrary(name, null, 1);
		}

		public LGStableState addStableStateToLibrary(string name, int steps)
		{
			return addStableStateToLibrary(name, null, steps);
		}

		public LGStableState addStableStateToLibrary(string name, LGCallback action)
		{
			return addStableStateToLibrary(name, action, 1);
		}

		public LGStableState addStableStateToLibrary(string name, LGCallback action, int steps)
		{
			LGStableState state = new LGStableState(name, action, steps);
			// A repeated name replaces the library entry, but rules keep the objects they were
			// built with, and isComplete reads their names and step counts.
			m_library[name] = state;
			return state;
		}

		public void addUnstableStateToLibrary(List<LGStableState> forward, LGStableState target)
		{
			m_unstables.Add(new KeyValuePair<List<LGStableState>, LGStableState>(forward, target));
		}

		public void restartMachine()
		{
			m_states.Clear();
			m_steps.Clear();
		}

		public void startState(string name)
		{
			restartMachine();
			put(name);
		}

		public void addState(string name)
		{
			addState(name, null);
		}

		public void addState(string name, object data)
		{
			put(name);
			LGStableState state;
			// A name missing from the library is still entered, just without an action.
			if (m_library.TryGetValue(name, out state) && (state.m_action != null))
			{
				state.m_action.execute(data);
			}
			checkUnstables();
		}

		public bool delState(string name)
		{
			m_steps.Remove(name);
			return m_states.Remove(name);
		}

		public void goToState(string name)
		{
			goToState(name, null);
		}

		public void goToState(string name, object data)
		{
			restartMachine();
			addState(name, data);
		}

		public void goToStateWithoutAction(string name)
		{
			startState(name);
		}

		// name is the state on top
		public bool checkState(string name)
		{
			return (m_states.Count > 0) && (m_states[m_states.Count - 1] == name);
		}

		// name is in the set
		public bool findState(string name)
		{
			return m_states.Contains(name);
		}

		public void doStepForState(string name)
		{
			if (!findState(name))
			{
				return;
			}
			// For a state needing 3 steps, put gives 1 and two calls here complete it.
			m_steps[name]++;
			checkUnstables();
		}

		private void put(string name)
		{
			m_states.Remove(name);
			m_states.Add(name);
			// Re-entering a state moves it to the top and resets its count to 1.
			m_steps[name] = 1;
		}

		private bool isComplete(LGStableState state)
		{
			// findState comes first, since the step lookup throws for a state not in the set.
			return findState(state.m_name) && (m_steps[state.m_name] >= state.m_steps);
		}

		private void checkUnstables()
		{
			foreach (KeyValuePair<List<LGStableState>, LGStableState> unstable in m_unstables)
			{
				// A rule is skipped while its target is in the set; only the first rule that fires
				// is applied here, and addState of its target checks the rest again.
				if (findState(unstable.Value.m_name) || !unstable.Key.TrueForAll(isComplete))
				{
					continue;
				}
				addState(unstable.Value.m_name);
				return;
			}
		}
	}
}
