using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 블록 편집기 설정
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BriroNoSettingsCommand : Command
    {
        private static BriroNoSettingsCommand _instance;

        public BriroNoSettingsCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BriroNoSettingsCommand command.
        /// </summary>
        public static BriroNoSettingsCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => a.bl.봴뵠();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.봉.뵊(뵊.볱.뵊());

            while (true)
            {
                bool firstConflict =
                    뵊.봉.뵊(뵊.봁.뵔) &&
                    뵊.봉.뵊(뵊.봁.뵜);
                bool secondConflict =
                    뵊.봉.뵊(뵊.봁.봁) &&
                    뵊.봉.뵊(뵊.봁.봉);

                if (firstConflict)
                {
                    Dialogs.ShowMessage(뵊.볱.볧(), 뵊.볱.봻());
                    뵊.봉.뵊(뵊.볱.뵊());
                }
                else if (secondConflict)
                {
                    Dialogs.ShowMessage(뵊.볱.봢(), 뵊.볱.봻());
                    뵊.봉.뵊(뵊.볱.뵊());
                }
                else
                {
                    break;
                }
            }

            뵊.뵡.뵊(뵊.볺.블록편집설정);
            뵊.봚.뵊().봕().봗().뵆();
            뵊.봚.뵊().봪(); // the session's box and labels read the settings again on the next idle
            doc.Views.Redraw();
            return Result.Success;
        }

        public override Guid Id => new Guid(a.bl.봴볮());
    }
}
