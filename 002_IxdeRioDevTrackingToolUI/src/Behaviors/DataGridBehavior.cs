/*
 * Attached properties that let XAML wire a DataGrid's cell and row edit-ending events to ICommand
 * objects and optionally start cell editing as soon as the user types. Setting a property runs its
 * change callback, which stores the registered DependencyProperty in a static field and attaches
 * or detaches static event handlers on the grid. Those handlers later read the command or flag
 * back from the grid through that field. EditOnKeyDown also hooks the cell-edit handler, so text
 * cleanup and the binding push on commit run even without a cell command. The cell command itself
 * runs only once the cell command property has been changed at least once. Only DataGrid targets
 * get handlers; other elements just store the value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdeRio.Wpf.Common.Extensions;

namespace IxdeRio.DevTrackingTool.UI.Behaviors
{
    public static class DataGridBehavior
    {
        /// <summary>
        /// Registration names of the three attached properties; they match the Get/Set accessor
        /// suffixes below, which XAML needs to resolve an attached property.
        /// </summary>
        public const string EditOnKeyDownPropertyName = "EditOnKeyDown";
        public const string CellEditEndingCommandPropertyName = "CellEditEndingCommand";
        public const string RowEditEndingCommandPropertyName = "RowEditEndingCommand";

        #region EditOnKeyDownProperty
        /// <summary>
        /// Defaults to false; any change runs OnEditOnKeyDownChanged, which adds or removes the key
        /// handler and the cell-edit handler.
        /// </summary>
        public static readonly DependencyProperty EditOnKeyDownProperty =
            DependencyProperty.RegisterAttached(
                EditOnKeyDownPropertyName,
                typeof(bool),
                typeof(DataGridBehavior),
                new FrameworkPropertyMetadata(false, OnEditOnKeyDownChanged));
        #endregion // EditOnKeyDownProperty

        #region CellEditEndingCommandProperty
        /// <summary>
        /// Defaults to null; the change callback attaches ExecuteCellEditEndingCommand to the grid
        /// once a command is set.
        /// </summary>
        public static readonly DependencyProperty CellEditEndingCommandProperty =
            DependencyProperty.RegisterAttached(
                CellEditEndingCommandPropertyName,
                typeof(ICommand),
                typeof(DataGridBehavior),
                new FrameworkPropertyMetadata(null, OnCellEditEndingCommandChanged));
        #endregion // CellEditEndingCommandProperty

        #region RowEditEndingCommandProperty
        /// <summary>
        /// Defaults to null; the change callback attaches ExecuteRowEditEndingCommand to the grid
        /// once a command is set.
        /// </summary>
        public static readonly DependencyProperty RowEditEndingCommandProperty =
            DependencyProperty.RegisterAttached(
                RowEditEndingCommandPropertyName,
                typeof(ICommand),
                typeof(DataGridBehavior),
                new FrameworkPropertyMetadata(null, OnRowEditEndingCommandChanged));
        #endregion // RowEditEndingCommandProperty

        /// <summary>
        /// The static Get/Set pairs are how XAML reads and writes the attached values; they take
        /// UIElement, so only elements can carry them.
        /// </summary>
        public static void SetCellEditEndingCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(CellEditEndingCommandProperty, value);
        }

        public static ICommand GetCellEditEndingCommand(UIElement obj)
        {
            return obj.GetValue(CellEditEndingCommandProperty) as ICommand;
        }

        public static void SetRowEditEndingCommand(UIElement obj, ICommand value)
        {
            obj.SetValue(RowEditEndingCommandProperty, value);
        }

        public static ICommand GetRowEditEndingCommand(UIElement obj)
        {
            return obj.GetValue(RowEditEndingCommandProperty) as ICommand;
        }

        public static void SetEditOnKeyDown(UIElement obj, bool value)
        {
            obj.SetValue(EditOnKeyDownProperty, value);
        }

        public static bool GetEditOnKeyDown(UIElement obj)
        {
            // The cast never meets null because the property is registered as bool with a false
            // default.
            return (bool)obj.GetValue(EditOnKeyDownProperty);
        }

        /// <summary>
        /// Holds the same DependencyProperty as CellEditEndingCommandProperty after its callback
        /// first runs; until then it is null, and ExecuteCellEditEndingCommand returns early.
        /// </summary>
        static DependencyProperty cellEditEndingCommand;
        private static void OnCellEditEndingCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            cellEditEndingCommand = args.Property;

            if (obj != null)
            {
                DataGrid dataGrid = obj as DataGrid;

                if (dataGrid != null)
                {
                    // A non-null old value means a handler was attached for the previous command,
                    // so it is removed; the field was assigned just above, so that half of the
                    // test always passes.
                    if (args.OldValue != null &&
                        cellEditEndingCommand != null)
                    {
                        dataGrid.CellEditEnding -= ExecuteCellEditEndingCommand;
                    }

                    if (args.NewValue != null &&
                        cellEditEndingCommand != null)
                    {
                        // Removing before adding keeps a single subscription when one command
                        // replaces another or EditOnKeyDown already hooked the same handler, so
                        // the command runs once per edit.
                        dataGrid.CellEditEnding -= ExecuteCellEditEndingCommand;
                        dataGrid.CellEditEnding += ExecuteCellEditEndingCommand;
                    }
                }
            }
        }

        /// <summary>
        /// Same role as cellEditEndingCommand, for the row command; ExecuteRowEditEndingCommand
        /// returns early while it is null.
        /// </summary>
        static DependencyProperty rowEditEndingCommand;
        private static void OnRowEditEndingCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            rowEditEndingCommand = args.Property;

            if (obj != null)
            {
                DataGrid dataGrid = obj as DataGrid;

                if (dataGrid != null)
                {
                    // Detach for the old command and attach for the new one; setting the value
                    // back to null leaves the grid unhooked.
                    if (args.OldValue != null &&
                        rowEditEndingCommand != null)
                    {
                        dataGrid.RowEditEnding -= ExecuteRowEditEndingCommand;
                    }

                    if (args.NewValue != null &&
                        rowEditEndingCommand != null)
                    {
                        dataGrid.RowEditEnding += ExecuteRowEditEndingCommand;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the change callback and used by OnPreviewKeyDown to read the flag from the grid
        /// that raised the event.
        /// </summary>
        static DependencyProperty editOnKeyDown;
        private static void OnEditOnKeyDownChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            editOnKeyDown = args.Property;

            if (obj != null)
            {
                DataGrid dataGrid = obj as DataGrid;

                if (dataGrid != null)
                {
                    if (args.OldValue != null)
                    {
                        // Handlers are hooked only for a true value, so they are removed only when
                        // the previous value was true.
                        if ((bool)args.OldValue == true)
                        {
                            dataGrid.PreviewKeyDown -= OnPreviewKeyDown;
                            dataGrid.CellEditEnding -= ExecuteCellEditEndingCommand;
                        }
                    }

                    if (args.NewValue != null)
                    {
                        if ((bool)args.NewValue == true)
                        {
                            dataGrid.PreviewKeyDown += OnPreviewKeyDown;
                            // Same remove-then-add as the command callback, so a grid with both
                            // properties set keeps one cell-edit subscription.
                            dataGrid.CellEditEnding -= ExecuteCellEditEndingCommand;
                            dataGrid.CellEditEnding += ExecuteCellEditEndingCommand;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every cell edit end, committed or cancelled: it cleans the editing TextBox
        /// first, then runs the command stored on the sending grid. CanExecute gets null while
        /// Execute receives the DataGridCellEditEndingEventArgs as its parameter.
        /// </summary>
        public static void ExecuteCellEditEndingCommand(object sender, DataGridCellEditEndingEventArgs e)
        {
            FixCellBackspaceCharAndUpdateSource(e);
            
            DependencyObject obj = sender as DependencyObject;

            // Take the Command registered for CellEditEndingCommand
            if (obj != null)
            {
                if (cellEditEndingCommand == null)
                {
                    return;
                }

                // The command is read from the grid that raised the event, so each grid runs its
                // own command.
                ICommand command = obj.GetValue(cellEditEndingCommand) as ICommand;

                if (command != null)
                {
                    if (command.CanExecute(null))
                    {
                        command.Execute(e);
                    }
                }
            }
        }

        /// <summary>
        /// Row-level counterpart: no text cleanup, just the row command with the
        /// DataGridRowEditEndingEventArgs as its parameter.
        /// </summary>
        public static void ExecuteRowEditEndingCommand(object sender, DataGridRowEditEndingEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;

            // Take the Command registered for RowEditEndingCommand
            if (obj != null)
            {
                if (rowEditEndingCommand == null)
                {
                    return;
                }

                ICommand command = obj.GetValue(rowEditEndingCommand) as ICommand;

                if (command != null)
                {
                    if (command.CanExecute(null))
                    {
                        command.Execute(e);
                    }
                }
            }
        }

        /// <summary>
        /// Starts editing the current cell on a plain key press so that typing goes straight into
        /// it.
        /// </summary>
        public static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            if (obj != null)
            {
                bool editOnKeyDown = (bool)obj.GetValue(DataGridBehavior.editOnKeyDown);
                if (editOnKeyDown == true)
                {
                    DataGrid dataGrid = obj as DataGrid;

                    // Alt combinations arrive as Key.System with the real key in SystemKey, so
                    // only non-system keys are considered here.
                    if (e.SystemKey == Key.None)
                    {
                        switch (e.Key)
                        {
                            // Navigation, cancel, delete and modifier keys keep their normal grid
                            // behaviour; any other key, for example a letter typed on a
                            // template-column cell, begins an edit.
                            case Key.Tab:
                            case Key.CapsLock:
                            case Key.Escape:
                            case Key.Left:
                            case Key.Up:
                            case Key.Right:
                            case Key.Down:
                            case Key.Delete:
                            case Key.LeftCtrl:
                            case Key.RightCtrl:
                            case Key.LeftAlt:
                            case Key.RightAlt:
                                break;
                            default:
                                BeginEditCell(dataGrid);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips backspace characters from the editing TextBox, then on Commit pushes every
        /// binding in the editing element's BindingGroup to its source.
        /// </summary>
        private static void FixCellBackspaceCharAndUpdateSource(DataGridCellEditEndingEventArgs e)
        {
            TextBox textBox = e.EditingElement as TextBox;
            if (textBox != null)
            {
                textBox.Text = textBox.Text.Replace("\b", string.Empty);
            }

            // A cancelled edit skips the push so the source keeps its value; the null checks cover
            // editing elements that have no binding group.
            if (e.EditAction == DataGridEditAction.Commit &&
                e.EditingElement != null &&
                e.EditingElement.BindingGroup != null &&
                e.EditingElement.BindingGroup.BindingExpressions != null)
            {
                foreach (var bindingExpression in e.EditingElement.BindingGroup.BindingExpressions)
                    bindingExpression.UpdateSource();
            }
        }

        /// <summary>
        /// Handles only template columns. If the current cell's content has no TextBox yet, the
        /// cell is switched into edit mode, its content is fetched again and the new TextBox's text
        /// is selected so the typed key replaces it. When a TextBox already exists, nothing is done
        /// and the key reaches it as usual.
        /// </summary>
        private static void BeginEditCell(DataGrid dataGrid)
        {
            var cellInfo = dataGrid.CurrentCell;
            if (cellInfo.Column is DataGridTemplateColumn)
            {
                DependencyObject cell = cellInfo.Column.GetCellContent(cellInfo.Item);
                TextBox textbox = cell.FindVisualChildByType<TextBox>();

                bool textBoxNotFound = (textbox == null);
                if (textBoxNotFound)
                {
                    dataGrid.BeginEdit();
                    // Content is fetched again because BeginEdit swaps the display template for
                    // the editing template.
                    cell = cellInfo.Column.GetCellContent(cellInfo.Item);
                    textbox = cell.FindVisualChildByType<TextBox>();
                    if (textbox != null)
                    {
                        textbox.SelectAll();
                    }
                }
            }
        }
    }
}
