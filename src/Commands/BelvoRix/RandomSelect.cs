/*
 * Narrows the current selection to a random subset whose size is a stored fraction of it.
 * RunCommand first lets the user adjust the fraction through a command-line option and saves it
 * back to Settings. It then randomly picks either the objects to keep or the objects to drop,
 * whichever group is smaller, and deselects the rest accordingly. Nothing changes when no object
 * is selected, or when the truncated count is zero or the whole selection.
 */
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

            // 0.5 is passed as the default value for the stored fraction.
            double fractionToSelect = Settings.GetDouble(Strings.RandomSelectFractionSettingKey(), 0.5);
            doc.Views.Redraw();
            // Bounds the option to 0 through 1 so the fraction can be used directly as a
            // proportion.
            OptionDouble fractionOption = new OptionDouble(fractionToSelect, 0, 1);

            Rhino.Input.Custom.GetOption getFraction = new Rhino.Input.Custom.GetOption();
            getFraction.SetCommandPrompt(Strings.RandomSelectFractionPrompt());
            getFraction.AcceptNothing(true);

            GetResult getResult;
            while (true)
            {
                // Options are cleared and re-added on each pass so the prompt shows the current
                // value of fractionOption.
                getFraction.ClearCommandOptions();
                int fractionOptionIndex = getFraction.AddOptionDouble(Strings.RandomSelectFractionOption(), ref fractionOption);
                getResult = getFraction.Get();
                // Any result other than an option click ends the loop. Only Number or Nothing
                // (Enter) continue past it; anything else cancels without saving.
                if (getResult != GetResult.Option)
                {
                    break;
                }

                CommandLineOption option = getFraction.Option();
                if (option != null)
                {
                    if (option.Index == fractionOptionIndex)
                    {
                        fractionToSelect = fractionOption.CurrentValue;
                    }
                    doc.Views.Redraw();
                }
            }

            if (getResult != GetResult.Number && getResult != GetResult.Nothing)
            {
                return Result.Cancel;
            }

            Settings.SetDouble(Strings.RandomSelectFractionSettingKey(), fractionToSelect);
            fractionOption.Dispose();
            
            RhinoObject[] rhinoObjects = doc.Objects.GetSelectedObjects(true, true).ToArray();
            int objectCount = rhinoObjects.Length;
            
            if (objectCount == 0)
            {
                RhinoApp.WriteLine(Strings.RandomSelectNothingSelected());
                return Result.Nothing;
            }
            
            // The count is truncated toward zero: 7 objects at 0.5 give 3, and 10 objects at 0.05
            // give 0, which returns early.
            int amountToSelect = (int)(objectCount * fractionToSelect);
            if (amountToSelect == objectCount || amountToSelect == 0)
            {
                return Result.Nothing;
            }

            Random r = new Random();

            // Random draws target the smaller group. Below 0.5 the loop picks indices to keep;
            // otherwise it picks indices to drop, so 10 objects at 0.8 need 2 draws to deselect
            // instead of 8 to keep.
            if (fractionToSelect < 0.5)
            {
                HashSet<int> keptIndices = new HashSet<int>();
                // Repeated draws are ignored until enough distinct indices are collected.
                while (keptIndices.Count < amountToSelect)
                {
                    int num = r.Next(objectCount);
                    if (!keptIndices.Contains(num))
                    {
                        keptIndices.Add(num);
                    }
                }

                for (int i = 0; i < rhinoObjects.Length; i++)
                {
                    if (!keptIndices.Contains(i))
                    {
                        rhinoObjects[i].Select(false);
                    }
                }
            }
            else
            {
                amountToSelect = objectCount - amountToSelect;
                HashSet<int> deselectedIndices = new HashSet<int>();
                while (deselectedIndices.Count < amountToSelect)
                {
                    int num = r.Next(objectCount);
                    if (!deselectedIndices.Contains(num))
                    {
                        deselectedIndices.Add(num);
                    }
                }

                for (int i = 0; i < rhinoObjects.Length; i++)
                {
                    if (deselectedIndices.Contains(i))
                    {
                        rhinoObjects[i].Select(false);
                    }
                }
            }

            return Result.Success;
        }
    }
}
