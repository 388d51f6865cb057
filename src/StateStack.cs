using System.Linq;
using System.Collections.Generic;

namespace AlnoNor
{
    internal static class StateStack
    {
        private static readonly List<EditSession> states = new List<EditSession>();
        public static EditSession Current()
        {
            return states.Count > 0 ? states[states.Count - 1] : null;
        }
        public static int TopIndex()
        {
            return states.Count - 1;
        }
        public static int Count()
        {
            return states.Count;
        }
        public static bool HasAny()
        {
            return states.Count > 0;
        }
        public static bool IsTopRepeated()
        {
            return states.Count > 1 && states[states.Count - 1].GetKind() == states[states.Count - 2].GetKind();
        }
        public static GroupEditSession[] GetGroupSessions()
        {
            return states.Where(x => x is GroupEditSession).Cast<GroupEditSession>().ToArray();
        }
        public static HashSet<int> GetEditedDefinitionIndices()
        {
            var result = new HashSet<int>();
            foreach (var item in states)
                if (item is Editing.BlockEditSession blockSession)
                    result.Add(blockSession.GetEditedBlock().GetDefinitionIndex());
            return result;
        }

        private static void Activate()
        {
            ObjectEventWatcher.Instance().SetEnabled(true);
            InstanceEditDC.Instance().Enabled = true;
        }
        private static void Deactivate()
        {
            EscapeKeyHandler.Stop();
            ObjectEventWatcher.Instance().SetEnabled(false);
            InstanceEditDC.Instance().Enabled = false;
            InstanceEditDC.Instance().Close();
        }

        public static int Push(EditSession state, out EditSession previous)
        {
            if (Count() == 0)
                Activate();
            previous = Current();
            int key = states.Count;
            states.Add(state);
            return key;
        }

        public static bool Pop(EditSession state)
        {
            if (state == Current())
            {
                states.RemoveAt(states.Count - 1);
                if (Count() == 0)
                    Deactivate();
                return true;
            }
            return false;
        }

        public static void Reset()
        {
            Deactivate();
            foreach (var state in states.ToArray().Reverse())
            {
                state.CancelAndExit();
                states.Remove(state);
            }
            states.Clear();
        }
    }
}
