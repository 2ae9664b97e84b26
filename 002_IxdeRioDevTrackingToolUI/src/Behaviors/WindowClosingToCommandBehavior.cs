/*
 * Lets XAML attach an ICommand to a Window so the command runs when the window starts to close.
 * Setting the attached Command value fires OnCommandChanged, which subscribes OnWindowClosing to
 * the window's Closing event. When the window closes, that handler reads the command back from the
 * window and executes it with the event's CancelEventArgs, so the command can set Cancel to keep
 * the window open. The static field holding the property to read is shared by every window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace IxdeRio.DevTrackingTool.UI.Behaviors
{
    public static class WindowClosingToCommandBehavior
    {
        /// <summary>
        /// Set by OnCommandChanged to the property whose change fired it, which is CommandProperty.
        /// OnWindowClosing uses it to fetch each window's own command.
        /// </summary>
        private static DependencyProperty command;

        #region Dependency Properties

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command",
                                                                          typeof(ICommand),
                                                                          typeof(WindowClosingToCommandBehavior),
                                                                          new FrameworkPropertyMetadata(null, OnCommandChanged));

        #endregion

        #region Dependency Property CLR Wrappers

        public static void SetCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(UIElement obj)
        {
            return obj.GetValue(CommandProperty) as ICommand;
        }

        #endregion

        #region helpers

        private static void OnCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var window = obj as Window;
            command = args.Property;

            // Elements that are not a Window are ignored. Detaching before attaching means that
            // replacing one non-null command with another leaves a single Closing handler, and
            // setting null only detaches.
            if (window != null)
            {
                //Detach the handler for closing
                if (args.OldValue != null && command != null)
                {
                    window.Closing -= OnWindowClosing;
                }

                //Hook up the Closing handler for the window after the event handler is detached
                if (args.NewValue != null && command != null)
                {
                    window.Closing += OnWindowClosing;
                }
            }
        }

        #endregion

        public static void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DependencyObject dependencyObject = sender as DependencyObject;

            if (dependencyObject != null)
            {
                ICommand propertyValue = dependencyObject.GetValue(command) as ICommand;

                if (propertyValue != null)
                {
                    propertyValue.Execute(e);
                }
            }
        }
    }
}
