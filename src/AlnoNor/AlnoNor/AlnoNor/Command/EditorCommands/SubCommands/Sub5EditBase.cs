using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace 뵊
{
    internal abstract class 봂
    {
        private readonly 뵝 mj;
        protected abstract void 뵊(bool option, RhinoObject[] picked, out bool applied);
        protected abstract HashSet<Rhino.DocObjects.RhinoObject> 뵊(out HashSet<Rhino.DocObjects.RhinoObject> others);
        public 봂(뵝 paramsEditor)
        {
            mj = paramsEditor;
        }
        protected virtual GetObjectGeometryFilter 뵊()
        {
            return ContainsObject;
        }
        public void 봕()
        {
            RhinoApp.WriteLine(볱.뵆());
            HashSet<RhinoObject> candidates = 뵊(out HashSet<RhinoObject> others);
            if (mj.봗().뵊() == 0)
            {
                candidates.RemoveWhere((RhinoObject i) => i.IsHidden);
            }
            if (candidates.Count == 0)
            {
                Rhino.UI.Dialogs.ShowMessage(볱.봟(), 볱.봏());
                return;
            }
            Dictionary<RhinoObject, 뵑> dictionary = new Dictionary<RhinoObject, 뵑>();
            if (mj.봗().뵊() != 0)
            {
                foreach (RhinoObject i in mj.봕().뵣())
                {
                    dictionary[i] = mj.뵀().봕(i);
                    mj.뵀().봚(i);
                }
            }
            else
            {
                foreach (RhinoObject i in mj.봕().뵣())
                {
                    dictionary[i] = mj.뵀().봕(i);
                    mj.뵀().볽(i);
                }
            }
            if (mj.봗().뵊() != 0)
            {
                bool flag = !봉.뵊(봁.뵀);
                foreach (RhinoObject value in others)
                {
                    if (value.IsLocked == false)
                    {
                        mj.뵀().봚(value);
                    }
                }
                foreach (RhinoObject item in candidates)
                {
                    if (flag && mj.봕().볺().ContainsKey(item.Id))
                    {
                        if (mj.봕().볺()[item.Id] == 뵑.봕)
                        {
                            mj.뵀().뵆(item);
                        }
                        continue;
                    }
                    mj.뵀().뵆(item);
                }
            }
            else
            {
                foreach (RhinoObject value2 in others)
                {
                    mj.뵀().볽(value2);
                }
                foreach (RhinoObject item2 in candidates)
                {
                    mj.뵀().봪(item2);
                }
            }
            using (new 봚.b())
            {
                Result result = PickObjects(out RhinoObject[] picked, out bool option);
                bool applied = false;
                if (result == Result.Success)
                {
                    뵊(option, picked, out applied);
                }
                if (mj.봗().뵊() == 0)
                {
                    foreach (RhinoObject candidate in candidates)
                    {
                        if (!applied || !picked.Any((RhinoObject i) => i.Id == candidate.Id))
                        {
                            mj.뵀().볽(candidate);
                        }
                    }
                }
                else
                {
                    foreach (RhinoObject candidate in candidates)
                    {
                        if (!applied || !picked.Any((RhinoObject i) => i.Id == candidate.Id))
                        {
                            mj.뵀().봚(candidate);
                        }
                    }
                }
                foreach (KeyValuePair<RhinoObject, 뵑> item3 in dictionary)
                {
                    mj.뵀().뵊(item3.Value, item3.Key);
                }
            }
        }
        private Result PickObjects(out RhinoObject[] picked, out bool option)
        {
            string prompt = 볱.봕뵕();
            GetObject getObject = new GetObject();
            getObject.SetCommandPrompt(prompt);
            option = 봉.뵊(봁.볪);
            OptionToggle toggle = new OptionToggle(option, 볱.봴(), 볱.볺());
            getObject.AddOptionToggle(볱.뵈(), ref toggle);
            getObject.SubObjectSelect = false;
            getObject.GroupSelect = true;
            getObject.ReferenceObjectSelect = false;
            GetObjectGeometryFilter filter = 뵊();
            if (filter != null)
            {
                getObject.SetCustomGeometryFilter(filter);
            }
            GetResult getResult = GetResult.Option;
            while (getResult == GetResult.Option)
            {
                getResult = getObject.GetMultiple(1, 0);
            }
            List<RhinoObject> list = new List<RhinoObject>();
            if (getResult != GetResult.Object || getObject.ObjectCount == 0)
            {
                picked = list.ToArray();
                return Result.Failure;
            }
            option = toggle.CurrentValue;
            봉.뵊(봁.볪, option, true);
            for (int i = 0; i < getObject.ObjectCount; i++)
            {
                ObjRef objRef = getObject.Object(i);
                if (objRef != null)
                {
                    list.Add(objRef.Object());
                }
            }
            picked = list.ToArray();
            return Result.Success;
        }
        private bool ContainsObject(RhinoObject e, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return mj.봕().볺().ContainsKey(e.Id);
        }
    }
}
