using System.Linq;
using System.Collections.Generic;

namespace 뵊
{
    internal static class 볶
    {
        private static readonly List<뵝> states = new List<뵝>();
        public static 뵝 뵊()
        {
            return states.Count > 0 ? states[states.Count - 1] : null;
        }
        public static int 봕()
        {
            return states.Count - 1;
        }
        public static int 봚()
        {
            return states.Count;
        }
        public static bool 뵆()
        {
            return states.Count > 0;
        }
        public static bool IsTopRepeated()
        {
            return states.Count > 1 && states[states.Count - 1].볨() == states[states.Count - 2].볨();
        }
        public static 봟[] 뵈()
        {
            return states.Where(x => x is 봟).Cast<봟>().ToArray();
        }
        public static HashSet<int> 볽()
        {
            var result = new HashSet<int>();
            foreach (var item in states)
                if (item is global::봕.ai mob)
                    result.Add(mob.뵣().뵆());
            return result;
        }

        private static void Activate()
        {
            볤.뵊().뵊(true);
            global::뵊.봚.뵊().Enabled = true;
        }
        private static void Deactivate()
        {
            봌.봕();
            볤.뵊().뵊(false);
            global::뵊.봚.뵊().Enabled = false;
            global::뵊.봚.뵊().볽();
        }

        public static int 뵊(뵝 e, out 뵝 previous)
        {
            if (봚() == 0)
                Activate();
            previous = 뵊();
            int key = states.Count;
            states.Add(e);
            return key;
        }

        public static bool 뵊(뵝 state)
        {
            if (state == 뵊())
            {
                states.RemoveAt(states.Count - 1);
                if (봚() == 0)
                    Deactivate();
                return true;
            }
            return false;
        }

        public static void 볺()
        {
            Deactivate();
            foreach (var state in states.ToArray().Reverse())
            {
                state.봏();
                states.Remove(state);
            }
            states.Clear();
        }
    }
}
