/*
 * Provides two small model types: a WPF command that runs a stored delegate, and one volume or
 * mute setting of an endpoint. EndpointProperty keeps the key, factor, value and active flag, and
 * it reads the default volume from DriverHelper each time DefaultValue is read.
 */
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace SydaRex.Model
{
    public sealed class ActionCommand : ICommand
    {
        private Action action = null;
        private Action<object> objectAction = null;
        event EventHandler ICommand.CanExecuteChanged
        {
            add => CanExecuteChanged += value;
            remove => CanExecuteChanged -= value;
        }
        private event EventHandler CanExecuteChanged;
        public ActionCommand(Action action)
        {
            this.action = action;
        }
        public ActionCommand(Action<object> objectAction)
        {
            this.objectAction = objectAction;
        }
        /// <summary>
        /// Always returns true, so a bound control stays enabled whatever the parameter is.
        /// </summary>
        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// A delegate that takes a parameter wins over the parameterless one, and with the
        /// parameterless delegate the command parameter is ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            if (this.objectAction != null)
            {
                this.objectAction.Invoke(parameter);
            }
            else
            {
                this.action.Invoke();
            }
        }
    }

    public class EndpointProperty
    {
        private string m_Key = null;
        private NortazoEndpointFactorEx m_EndpointFactor = NortazoEndpointFactorEx.NONE;
        private int m_Value;
        private int m_DefaultValue = 0;
        private bool m_IsActive;
        public string Key
        {
            get => this.m_Key;
            set
            {
                // A null or empty key is ignored and the previous key stays; on a new instance
                // that previous key is null.
                if (!string.IsNullOrEmpty(value))
                {
                    m_Key = value;
                }
            }
        }
        public NortazoEndpointFactorEx EndpointFactor
        {
            get => this.m_EndpointFactor;
            set => this.m_EndpointFactor = value;
        }
        public int Value
        {
            get => this.m_Value;
            set => this.m_Value = value;
        }
        public bool IsActive
        {
            get => this.m_IsActive;
            set => this.m_IsActive = value;
        }
        public EndpointProperty(NortazoEndpointFactorEx factor, string key,
            int value, bool active)
        {
            this.EndpointFactor = factor;
            this.Key = key;
            this.Value = value;
            this.IsActive = active;
        }
        /// <summary>
        /// Value starts at 0 and IsActive at false until the caller sets them.
        /// </summary>
        public EndpointProperty(NortazoEndpointFactorEx factor, string key)
        {
            this.EndpointFactor = factor;
            this.Key = key;
        }
        public int DefaultValue
        {
            // Each read asks the driver for the default volume. A nonzero answer replaces the
            // cached value, but 0 leaves the last cached value in place. For example, a read
            // returning 50 followed by a read returning 0 still gives 50.
            get
            {
                int defVol = 0;
                DriverHelper.GetDefaultVol((int)(this.EndpointFactor), ref defVol);
                if (defVol != 0)
                {
                    this.m_DefaultValue = defVol;
                }
                return this.m_DefaultValue;
            }
            set
            {
                if (value != this.m_DefaultValue)
                {
                    this.m_DefaultValue = value;
                }
            }
        }
    }
}
