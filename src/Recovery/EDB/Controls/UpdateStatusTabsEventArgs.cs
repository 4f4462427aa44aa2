using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrinoVex.Recovery.EDB.Controls
{
    #region CLASS UpdateStatusTabsEventArgs
    /// <summary>
    /// Defines UpdateStatusTabsEventArgs class containing all event arguments to register with event in order to handle maintial status as well as register tab images.
    /// </summary>
    public class UpdateStatusTabsEventArgs : EventArgs
    {
        /// <summary>
        /// sourceDatagrid is a Datagridview storing the reference of source datagrid. Source datagrid will be Queued datagridview and will get altered and row will be deleted from it.
        /// </summary>
        public DataGridView sourceDatagrid;

        /// <summary>
        /// destDataGrid is a Datagridview storing the reference of destination datagrid. Destination datagrid will be either Completed or processError datagridview. 
        /// Row will be added to destination datagrid.
        /// </summary>
        public DataGridView destDataGrid;

        /// <summary>
        /// rowToMove is a DatagridviewRow storing the reference of the Datagridrow which needs to be removed from source datagrid and added to destination datagrid.
        /// </summary>
        public DataGridViewRow rowToMove;

        /// <summary>
        /// statusImage is an image variable storing the File Status image to add in the complete or process error status tab.
        /// </summary>
        public Image statusImage;
    }
    #endregion
}
