using System;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;

namespace 뵊
{
    internal abstract class 봧
    {
        private readonly 뵝 mSelf;
        private string mUserDefinedName;

        public abstract string 뵊();
        protected abstract bool 뵊(out string result);
        protected abstract bool 뵊(string name);

        public 봧(뵝 baseEditObj)
        {
            mSelf = baseEditObj;
        }

        public string UserDefinedName()
        {
            return mUserDefinedName;
        }

        private void UserDefinedName(string value)
        {
            mUserDefinedName = value;
        }

        public bool 봚()
        {
            return !string.IsNullOrEmpty(UserDefinedName());
        }

        public string 뵊(bool useColumnChange)
        {
            if (useColumnChange)
            {
                if (!봚())
                {
                    return ToColumnChangeString(뵊());
                }
                return ToColumnChangeString(UserDefinedName());
            }
            if (!봚())
            {
                return ToOmissionString(뵊());
            }
            return ToOmissionString(UserDefinedName());
        }

        private static string ToOmissionString(string i)
        {
            if (string.IsNullOrEmpty(i) || i.Length <= 14)
            {
                return i;
            }
            var stringBuilder = new StringBuilder();
            int maxlength = 0;
            foreach (var item in i)
            {
                stringBuilder.Append(item);
                maxlength++;
                if (maxlength % 14 == 0 && maxlength < i.Length)
                {
                    stringBuilder.Append(AlnoNor.Resources.StringResources.Message_EditObj_ColumnChange);
                }
            }
            return stringBuilder.ToString();
        }

        private static string ToColumnChangeString(string i)
        {
            if (string.IsNullOrEmpty(i))
            {
                return AlnoNor.Resources.StringResources.Message_EditObj_None;
            }
            if (i.Length > 14)
            {
                return i.Substring(0, 5) + AlnoNor.Resources.StringResources.UI_Ellipsis + i.Substring(i.Length - 5, 5);
            }
            return i;
        }

        public bool 뵆()
        {
            if (뵊(out string resultName))
            {
                if (!mSelf.봁().UndoRecordingIsActive)
                {
                    using (var editObjRecord = new 봺.ae(AlnoNor.Resources.StringResources.Message_EditObj_Add + mSelf.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, mSelf.봁()))
                    {
                        mSelf.봁().AddCustomUndoEvent(AlnoNor.Resources.StringResources.Message_EditObj_Add + mSelf.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), UserDefinedName());
                    }
                }
                UserDefinedName(resultName);
                global::뵊.봚.뵊().봕().봗().뵆();
                mSelf.봁().Views.Redraw();
                return !string.IsNullOrEmpty(resultName);
            }
            return false;
        }

        private void UndoAction(object sender, CustomUndoEventArgs e)
        {
            UserDefinedName(e.Tag?.ToString());
            global::뵊.봚.뵊().봕().봗().뵆();
            mSelf.봁().Views.Redraw();
            mSelf.봁().ClearRedoRecords();
        }

        public void 봪()
        {
            if (봚() && UserDefinedName() != 뵊() && 뵊(UserDefinedName()))
            {
                UserDefinedName(null);
            }
        }
    }

    internal class 봱
    {
        private readonly 뵝 na;
        public 봱(뵝 baseEditObject)
        {
            na = baseEditObject;
        }

        public void 뵊()
        {
            foreach (var keyValuePair in na.봕().볺())
            {
                if (na.뵀().뵊(keyValuePair.Key, out RhinoObject rhinoObject))
                {
                    na.뵀().뵊(keyValuePair.Value, rhinoObject);
                }
            }
        }

        public void 뵊(bool ManualOperation = true)
        {
            foreach (var keyValuePair in na.봕().볺())
            {
                if (na.뵀().뵊(keyValuePair.Key, out RhinoObject objPeeker))
                {
                    na.뵀().뵊(FlagState(keyValuePair.Value, objPeeker), objPeeker);
                }
            }
            if (ManualOperation)
            {
                na.봁().Views.Redraw();
            }
        }

        private 뵑 FlagState(뵑 original, RhinoObject objPeeker)
        {
            var state = original;
            switch (na.봗().뵊())
            {
                case 봰.뵊:
                    {
                        if (original != 뵑.봚)
                        {
                            state = 뵑.뵊;
                        }
                        break;
                    }

                case 봰.봕:
                    state = 뵑.봚;
                    break;
                case 봰.뵆:
                    {
                        if (IsSameInstance(objPeeker))
                        {
                            state = 뵑.뵊;
                        }
                        else
                        {
                            state = 뵑.봚;
                        }
                        break;
                    }

                case 봰.봪:
                    {
                        if (IsSameInstance(objPeeker))
                        {
                            state = 뵑.봚;
                        }
                        else if (original != 뵑.봚)
                        {
                            state = 뵑.뵊;
                        }
                        break;
                    }
            }
            return state;
        }

        private bool IsSameInstance(RhinoObject objPeeker)
        {
            return na is global::봕.ai block && objPeeker is InstanceObject instObjPeeker && instObjPeeker.InstanceDefinition.Index == block.뵣().뵆();
        }
    }
}
