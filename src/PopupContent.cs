using UnityEngine;
using System;
using Ixtefen;

/// <summary>
/// This class will be a parent for child Popup Contents
/// </summary>
public class PopupContent : MonoBehaviour
{
    /// <summary>
    /// Parent popup of this Content
    /// </summary>
    [NonSerialized] public Popup popup;

    protected Dashboard dashboard;

    public enum DashboardStatus
    {
        DontTouch,
        Hide,
        Show
    }

    [Header("Dashboard")]

    public DashboardStatus _dashboardEnterStatus = DashboardStatus.DontTouch;
    DashboardStatus _dashboardExitStatus = DashboardStatus.DontTouch;

    //

    protected PopupContentStatus _status = PopupContentStatus.Invisible;

    /// <summary>
    /// Gets status of content
    /// </summary>
    public PopupContentStatus status { get { return _status; } }

    /// <summary>
    /// Called when Button status changes
    /// </summary>
    /// <param name="enabled"></param>
    public virtual void OnButtonStatusChanged(bool enabled)
    {

    }

    #region Button Events

    /// <summary>
    /// Called when Close button is pressed
    /// </summary>
    public virtual void OnCloseButtonPressed()
    {
        popup.Close();
    }

    /// <summary>
    /// Called when Android physical back button is pressed
    /// </summary>
    public virtual void OnPhysicalBackButtonPressed()
    {
        popup.Close();
    }

    #endregion

    Dashboard FindDashboard()
    {
        return (Dashboard)(FindObjectOfType(typeof(Dashboard)));
    }

    #region Screen Status

    public virtual void OnWillEnterScreen()
    {
        _status = PopupContentStatus.WillEnterScreen;

        // hide or show dashboard
        if (_dashboardEnterStatus == DashboardStatus.Hide) // DO hide dashboard
        {
            if (dashboard == null)
            {
                dashboard = FindDashboard();
            }

            if (dashboard.status == Dashboard.DashboardStatus.Visible ||
                    dashboard.status == Dashboard.DashboardStatus.WillVisible)
            {
                _dashboardExitStatus = DashboardStatus.Show;
                dashboard.Hide(true);
            }
        }
        else if (_dashboardEnterStatus == DashboardStatus.Show) // DO Show dashboard
        {
            if (dashboard == null)
            {
                dashboard = FindDashboard();
            }

            if (dashboard.status == Dashboard.DashboardStatus.Invisible ||
                dashboard.status == Dashboard.DashboardStatus.WillInvisible)
            {
                _dashboardExitStatus = DashboardStatus.Hide;
                dashboard.Show(true);
            }
        }
    }

    public virtual void OnEnterScreen()
    {
        _status = PopupContentStatus.Visible;
    }

    public virtual void OnWillExitScreen()
    {
        _status = PopupContentStatus.WillExitScreen;
    }

    public virtual void OnExitScreen()
    {
        _status = PopupContentStatus.Invisible;

        // do opposite with the dashboard, if it's needed
        if (_dashboardExitStatus == DashboardStatus.Hide)
        {
            if (dashboard == null)
            {
                dashboard = FindDashboard();
            }

            dashboard.Hide(true);
        }
        else if (_dashboardExitStatus == DashboardStatus.Show)
        {
            if (dashboard == null)
            {
                dashboard = FindDashboard();
            }

            dashboard.Show(true);
        }
    }

    #endregion
}
