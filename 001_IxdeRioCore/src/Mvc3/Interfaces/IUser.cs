/*
 * Contract for a user exposing an identifier and a name as read-write strings.
 */
namespace IxdeRio.Core.Mvc3.Interfaces
{
    public interface IUser
    {
        #region Properties

        string UserId { get;
            set;
        }

        string UserName { get;
            set;
        }

        #endregion Properties
    }
}
