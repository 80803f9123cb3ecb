/*
 * Holds one employee row for display, with a send flag, personal fields and a state whose icon
 * SetState keeps in step. The static GetPublicName methods return the localized display names for
 * those fields, with an empty name for State.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace ELMStart.Model {
    public class Person {
        /// <summary>
        /// The states that SetState shows with the ok, info and warning icons; any other state is
        /// an error.
        /// </summary>
        public static class States
        {
            public const int Ready = 0;
            public const int Valid = 1;
            public const int Invalid = 2;
        }

        private System.Drawing.Image _StateIcon;
        private int _State;

        /// <summary>
        /// Starts every person as enabled and Ready with the ok icon, the same pair that
        /// SetState(States.Ready) produces. FirstName is left null, while the other text fields
        /// start empty.
        /// </summary>
        public Person()
        {
            Elm = true; // default "enabled"
            _StateIcon = ELMStart.Properties.Resources.ok;
            _State = States.Ready;

            Pid = string.Empty;
            Name = string.Empty;
            Entry = null;
            Exit = null;
            Message = string.Empty;
        }
        
        public bool Elm { get; set; }
        /// <summary>
        /// Read-only; it changes only through SetState, so the icon and the state are set together.
        /// </summary>
        public Image StateIcon
        {
            get { return _StateIcon; }
        }

        /// <summary>
        /// Hidden from designers and property grids that honour BrowsableAttribute, while StateIcon
        /// stays visible.
        /// </summary>
        [Browsable(false)]
        public int State
        {
            get { return _State; }
        }
        
        /// <summary>Sozialversicherungsnummer / insured person number
        /// </summary>
        public string Pid { get; set; }
                
        /// <summary>Vorname / first name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>Nachname / name
        /// </summary>
        public string Name { get; set; }

        /// <summary>StartDate: Eintritt/Entry</summary>
        public DateTime? Entry { get; set; }
        
        /// <summary>EndDate: Austritt/Exit</summary>
        public DateTime? Exit { get; set; }
        
        public string Message { get; set; }

        /// <summary>
        /// Only SetState calls this, after it has stored the state.
        /// </summary>
        private void _SetStateIcon(Image icon)
        {
			_StateIcon = icon;
        }

        /// <summary>
        /// Any int is accepted and stored as given. Values outside the three States constants, for
        /// example 3 or -1, show the error icon.
        /// </summary>
        public void SetState(int state)
        {
            _State = state;
            switch (state)
            {
                case States.Ready:
                    _SetStateIcon(ELMStart.Properties.Resources.ok);
                    break;
                case States.Valid:
                    _SetStateIcon(ELMStart.Properties.Resources.info);
                    break;
                case States.Invalid:
                    _SetStateIcon(ELMStart.Properties.Resources.warning);
                    break;
                default:
                    _SetStateIcon(ELMStart.Properties.Resources.error);
                    break;
            }

        }

        public static string GetPublicNameStateIcon() { return ELMStart.Properties.Strings.txtStatus; }
        public static string GetPublicNameState() { return ""; }
        public static string GetPublicNameElm() { return ELMStart.Properties.Strings.txtSend; }
        public static string GetPublicNameKey() { return ELMStart.Properties.Strings.txtEmployeeNo; }
        public static string GetPublicNameFirstName() { return ELMStart.Properties.Strings.txtFirstName; }
        public static string GetPublicNameName() { return ELMStart.Properties.Strings.txtName; }
        public static string GetPublicNameEntry() { return ELMStart.Properties.Strings.txtEntry; }
        public static string GetPublicNameExit() { return ELMStart.Properties.Strings.txtExit; }
        public static string GetPublicNameMessage() { return ELMStart.Properties.Strings.txtMessage; }
    }
}
