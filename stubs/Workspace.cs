// Stand-in for Agilent.B1500.Workspace: one current workspace, whose creation and removal are announced.
using System;

namespace Agilent.B1500.Workspace
{
    public enum WorkspaceState
    {
        Created,
        Removed
    }

    public class WorkspaceStateEventArgs : EventArgs
    {
        public readonly WorkspaceState WorkspaceState;
        public readonly ServiceInterface.WorkspaceInfo WorkspaceInfo;

        public WorkspaceStateEventArgs(WorkspaceState state, ServiceInterface.WorkspaceInfo info)
        {
            WorkspaceState = state;
            WorkspaceInfo = info;
        }
    }

    public delegate void WorkspaceStateEventHandler(object sender, WorkspaceStateEventArgs e);

    public class WorkspaceServiceProvider
    {
        public ServiceInterface.IWorkspaceManagement CreateWorkspaceManagement()
        {
            return new WorkspaceManager();
        }
    }

    public class WorkspaceManager : ServiceInterface.IWorkspaceManagement
    {
        public static event WorkspaceStateEventHandler WorkspaceStateEvent;
        private static ServiceInterface.WorkspaceInfo current;

        public void CreateWorkspace()
        {
            current = new ServiceInterface.WorkspaceInfo(Guid.NewGuid().ToString());
            raise(WorkspaceState.Created, current);
        }

        public void RemoveWorkspace(string moduleId)
        {
            ServiceInterface.WorkspaceInfo info = current;

            if (info != null && info.ModuleId == moduleId)
            {
                current = null;
                raise(WorkspaceState.Removed, info);
            }
        }

        public void CloseCurrentWorkspace()
        {
            current = null;
        }

        private void raise(WorkspaceState state, ServiceInterface.WorkspaceInfo info)
        {
            WorkspaceStateEventHandler handler = WorkspaceStateEvent;

            if (handler != null)
            {
                handler(this, new WorkspaceStateEventArgs(state, info));
            }
        }
    }
}

namespace Agilent.B1500.Workspace.ServiceInterface
{
    public interface IWorkspaceManagement
    {
        void CreateWorkspace();
        void RemoveWorkspace(string moduleId);
        void CloseCurrentWorkspace();
    }

    [Serializable()]
    public class WorkspaceInfo
    {
        public readonly string ModuleId;

        public WorkspaceInfo(string moduleId)
        {
            ModuleId = moduleId;
        }
    }
}
