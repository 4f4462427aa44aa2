/*
 * Event data holding one public flag, m_boolCloseClicked, that handlers can read or set; it starts
 * false because no constructor assigns it.
 */
using System;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Util;
using Microsoft.Win32;
using PrinoVex.Gadgets;
using PrinoVex.IExporter;

using Oyster.Math;
using Chilkat;

namespace PrinoVex.Recovery.EDB
{
  #region CloseClickedEventArgs Class
    public class CloseClickedEventArgs : EventArgs
    {
        public bool m_boolCloseClicked;
    }

    #endregion
}
