using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace AlnoNor.Commands.BelvoRix
{
    public class RandomSelect : Command
    {
        public RandomSelect()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.RandomSelectId());
        
        public static RandomSelect Instance { get; private set; }

        public override string EnglishName => Strings.RandomSelectName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)216);

            double percentageToSelect = Settings.GetDouble(Strings.RandomSelectFractionSettingKey(), 0.5);
            doc.Views.Redraw();
            OptionDouble percentageToSelectOption = new OptionDouble(percentageToSelect, 0, 1);

            Rhino.Input.Custom.GetOption getPercentageToSelect = new Rhino.Input.Custom.GetOption();
            getPercentageToSelect.SetCommandPrompt(Strings.RandomSelectFractionPrompt());
            getPercentageToSelect.AcceptNothing(true);

            GetResult getPercentageToSelectResult;
            while (true)
            {
                getPercentageToSelect.ClearCommandOptions();
                int amountFieldOption = getPercentageToSelect.AddOptionDouble(Strings.RandomSelectFractionOption(), ref percentageToSelectOption);
                getPercentageToSelectResult = getPercentageToSelect.Get();
                if (getPercentageToSelectResult != GetResult.Option)
                {
                    break;
                }

                CommandLineOption option = getPercentageToSelect.Option();
                if (option != null)
                {
                    if (option.Index == amountFieldOption)
                    {
                        percentageToSelect = percentageToSelectOption.CurrentValue;
                    }
                    doc.Views.Redraw();
                }
            }

            if (getPercentageToSelectResult != GetResult.Number && getPercentageToSelectResult != GetResult.Nothing)
            {
                return Result.Cancel;
            }

            Settings.SetDouble(Strings.RandomSelectFractionSettingKey(), percentageToSelect);
            percentageToSelectOption.Dispose();
            
            RhinoObject[] rhinoObjects = doc.Objects.GetSelectedObjects(true, true).ToArray();
            int amountObjects = rhinoObjects.Length;
            
            if (amountObjects == 0)
            {
                RhinoApp.WriteLine(Strings.RandomSelectNothingSelected());
                return Result.Nothing;
            }
            
            int amountToSelect = (int)(amountObjects * percentageToSelect);
            if (amountToSelect == amountObjects || amountToSelect == 0)
            {
                return Result.Nothing;
            }

            Random r = new Random();

            if (percentageToSelect < 0.5)
            {
                HashSet<int> hs = new HashSet<int>();
                while (hs.Count < amountToSelect)
                {
                    int num = r.Next(amountObjects);
                    if (!hs.Contains(num))
                    {
                        hs.Add(num);
                    }
                }

                for (int i = 0; i < rhinoObjects.Length; i++)
                {
                    if (!hs.Contains(i))
                    {
                        rhinoObjects[i].Select(false);
                    }
                }
            }
            else
            {
                amountToSelect = amountObjects - amountToSelect;
                HashSet<int> hs = new HashSet<int>();
                while (hs.Count < amountToSelect)
                {
                    int num = r.Next(amountObjects);
                    if (!hs.Contains(num))
                    {
                        hs.Add(num);
                    }
                }

                for (int i = 0; i < rhinoObjects.Length; i++)
                {
                    if (hs.Contains(i))
                    {
                        rhinoObjects[i].Select(false);
                    }
                }
            }

            return Result.Success;
        }
    }
}
