/*
 * Commands for editing the Projects collection of the owning worksheet. A null collection means
 * the worksheet has no project list yet. Creating a list is enabled only while it is null, and
 * adding a project only once a list exists. Deletion removes whichever item the command parameter
 * names, if that item is in the collection.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.Wpf.Common.Commands;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    public class ProjectsListViewModel : WorksheetChildViewModelBase
    {
        private ICommand createProjectsListCommand;
        public ICommand CreateProjectsListCommand
        {
            get
            {
                if (createProjectsListCommand == null)
                {
                    createProjectsListCommand = new DelegateCommand(() => CreateProjectsList(), () => CanCreateProjectsList());
                }
                return createProjectsListCommand;
            }
        }

        private ICommand addProjectCommand;
        public ICommand AddProjectCommand
        {
            get
            {
                if (addProjectCommand == null)
                {
                    addProjectCommand = new DelegateCommand(() => AddProject(), () => CanAddProject());
                }
                return addProjectCommand;
            }
        }

        private ICommand deleteSelectedProjectCommand;
        public ICommand DeleteSelectedProjectCommand
        {
            get
            {
                if (deleteSelectedProjectCommand == null)
                {
                    deleteSelectedProjectCommand = new DelegateCommand<Object>((e) => DeleteSelectedProject(e), (e) => CanDeleteSelectedProject(e));
                }
                return deleteSelectedProjectCommand;
            }
        }

        public ProjectsListViewModel(WorksheetViewModel ownerWorksheetViewModel)
            : base(ownerWorksheetViewModel)
        { 
        }

        #region Functionality



        private void CreateProjectsList()
        {
            // Replaces the null collection with an empty one, which makes CanCreateProjectsList
            // false and CanAddProject true.
            OwnerWorksheetViewModel.Worksheet.Projects = new System.Collections.ObjectModel.ObservableCollection<Project>();
        }

        private bool CanCreateProjectsList()
        {
            return OwnerWorksheetViewModel.Worksheet.Projects == null;
        }

        private void AddProject()
        {
            // Appends a default-constructed Project at the end of the list.
            Project newProject = new Project();
            ownerWorksheetViewModel.Worksheet.Projects.Add(newProject);
        }

        private bool CanAddProject()
        {
            return ownerWorksheetViewModel.Worksheet.Projects != null;
        }

        private void DeleteSelectedProject(Object selectedItem)
        {
            // A parameter that is not a Project becomes null here; IndexOf then finds nothing
            // unless the list holds a null entry.
            Project selectedProject = selectedItem as Project;

            int selectedIndex = OwnerWorksheetViewModel.Worksheet.Projects.IndexOf(selectedProject);
            // Only the first occurrence is removed, and an item that is not in the list changes
            // nothing.
            if (selectedIndex != -1)
            {
                OwnerWorksheetViewModel.Worksheet.Projects.RemoveAt(selectedIndex);
            }
        }

        private bool CanDeleteSelectedProject(Object selectedItem)
        {
            // Enabled for any non-null selection, whatever its type; DeleteSelectedProject does
            // the type check.
            return selectedItem != null;
        }

        #endregion
    }
}
