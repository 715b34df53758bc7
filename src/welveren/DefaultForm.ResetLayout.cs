using System;
using System.IO;
using System.Windows.Forms;
using Lanvedor.Reports;
using DevExpress.Utils.Internal;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using Microsoft.Win32;

namespace welveren;

public partial class DefaultForm : DevExpress.XtraBars.ToolbarForm.ToolbarForm,IProductForm
{
    /// <summary>
    /// Click handler that returns the window to the built-in default layout. It first removes this
    /// user's saved docking and document layouts, then applies the fixed dock layout and the fixed
    /// document layout embedded below. Only the current Windows user's settings are touched. The
    /// key path includes Host.ShortName, so each product sharing this form has its own layout keys
    /// and only the running product's keys are removed.
    /// </summary>
    private void OnResetLayout(object sender, ItemClickEventArgs e)
    {
        // Removes the saved dock panel layout for this product and its whole subtree. Passing
        // throwOnMissingSubKey: false makes the call a no-op when the key does not exist, for
        // example when no layout was ever saved or it was already reset. Without that flag,
        // resetting twice in a row would throw.
        Registry.CurrentUser.DeleteSubKeyTree(
            LAYOUT_REGISTRY_PATH + "\\" + Host.ShortName + "\\Docking", throwOnMissingSubKey: false);

        // Same removal for the saved document layout, kept under a sibling "Documents" key. It
        // must use the same product-specific path prefix as the Docking key above, or a stale
        // document layout could stay behind while the dock layout is reset.
        Registry.CurrentUser.DeleteSubKeyTree(
            LAYOUT_REGISTRY_PATH + "\\" + Host.ShortName + "\\Documents", throwOnMissingSubKey: false);

        dockManager1.RestoreLayoutFromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
            """
            <XtraSerializer version="1.0" application="DockManager">
              <property name="#LayoutVersion" />
              <property name="#LayoutScaleFactor">@1,Width=1@1,Height=1</property>
              <property name="AllowGlyphSkinning">false</property>
              <property name="Style">Default</property>
              <property name="AutoHiddenPanelCaptionShowMode">ShowForAllPanels</property>
              <property name="AutoHideContainers" iskey="true" value="0" />
              <property name="DockingOptions" isnull="true" iskey="true">
                <property name="AutoHidePanelVerticalTextOrientation">Default</property>
                <property name="TabbedPanelVerticalTextOrientation">Default</property>
                <property name="CustomResizeZoneThickness">0</property>
                <property name="CursorFloatCanceled" isnull="true" />
                <property name="HideImmediatelyOnAutoHide">false</property>
                <property name="HidePanelsImmediately">Never</property>
                <property name="CloseActiveTabOnly">true</property>
                <property name="CloseActiveFloatTabOnly">false</property>
                <property name="ShowCaptionOnMouseHover">false</property>
                <property name="ShowCaptionImage">false</property>
                <property name="FloatPanelsAlwaysOnTop">Default</property>
                <property name="AllowRestoreToAutoHideContainer">false</property>
                <property name="AllowDockToCenter">Default</property>
                <property name="DockPanelInTabContainerTabRegion">DockImmediately</property>
                <property name="DockPanelInCaptionRegion">Default</property>
                <property name="SnapMode">None</property>
                <property name="ShowMaximizeButton">true</property>
                <property name="ShowMinimizeButton">true</property>
                <property name="ShowAutoHideButton">true</property>
                <property name="ShowCloseButton">true</property>
                <property name="FloatOnDblClick">true</property>
              </property>
              <property name="ActivePanelID">-1</property>
              <property name="XtraSerializableScreenConfiguration" iskey="true" value="1">
                <property name="Item1">@1,X=0@1,Y=0@4,Width=2560@4,Height=1440</property>
              </property>
              <property name="Panels" iskey="true" value="13">
                <property name="Item1" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">2</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Left</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">panelContainer1</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">-1</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">a9ec5de6-2a7d-406f-b426-954abaf0a243</property>
                  <property name="XtraID">0</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=311@3,Height=798</property>
                  <property name="OriginalSize">@3,Width=311@3,Height=247</property>
                  <property name="XtraZIndex">2</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item2" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">2</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@4,Width=1287@3,Height=307</property>
                  <property name="FloatVertical">true</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Bottom</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">panelContainer1</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">-1</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">02ef07b9-5b7c-4428-bd1a-265ef3f4a53b</property>
                  <property name="XtraID">1</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@3,X=311@3,Y=528@3,Width=889@3,Height=270</property>
                  <property name="OriginalSize">@3,Width=220@3,Height=270</property>
                  <property name="XtraZIndex">1</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item3" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">true</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">3</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">true</property>
                  <property name="SavedMdiDocumentIndex">1</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=659@3,Height=373</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@4,X=1268@3,Y=320</property>
                  <property name="Dock">Float</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Map</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">false</property>
                  </property>
                  <property name="XtraParentID">-10001</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">096ed7c2-cbcc-40ac-840d-029ebb5302c3</property>
                  <property name="XtraID">2</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=449@3,Height=502</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">0</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item4" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">true</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">2</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">true</property>
                  <property name="SavedMdiDocumentIndex">0</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=616@3,Height=373</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@3,X=607@3,Y=191</property>
                  <property name="Dock">Float</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Data</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">false</property>
                  </property>
                  <property name="XtraParentID">-10001</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">026ccd84-831a-4152-be54-ab32fbb62d45</property>
                  <property name="XtraID">3</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=420@3,Height=502</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">0</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item5" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Areas</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">0</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">014f1071-45df-4f8e-8176-ff82cdadb683</property>
                  <property name="XtraID">4</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=311@3,Height=399</property>
                  <property name="OriginalSize">@3,Width=311@3,Height=336</property>
                  <property name="XtraZIndex">0</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item6" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Counts</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">0</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">4aa0ef20-e404-4c56-9c4f-f1cee120a348</property>
                  <property name="XtraID">5</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@3,Y=399@3,Width=311@3,Height=399</property>
                  <property name="OriginalSize">@3,Width=311@3,Height=336</property>
                  <property name="XtraZIndex">1</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item7" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">4</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@4,Width=1287@3,Height=307</property>
                  <property name="FloatVertical">true</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Right</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">true</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">panelContainer1</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">1</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">8de67bf1-09cb-432b-b32f-64799654448c</property>
                  <property name="XtraID">6</property>
                  <property name="XtraActiveChildID">11</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=356@3,Height=270</property>
                  <property name="OriginalSize">@3,Width=518@3,Height=270</property>
                  <property name="XtraZIndex">0</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item8" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=917@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Right</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Charts</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">1</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">d5cd51e7-d796-49fa-a32e-c5465b254e4b</property>
                  <property name="XtraID">7</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@3,X=356@1,Y=0@3,Width=533@3,Height=270</property>
                  <property name="OriginalSize">@3,Width=775@3,Height=270</property>
                  <property name="XtraZIndex">1</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item9" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@4,Width=1287@3,Height=307</property>
                  <property name="FloatVertical">true</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Details</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">6</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">82e62e50-b2cc-4297-b274-b272f2bff65a</property>
                  <property name="XtraID">8</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=200@3,Height=200</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">0</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item10" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Summary</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">6</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">13ee5d4a-b486-4f55-a9df-3088b51f6c11</property>
                  <property name="XtraID">9</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=200@3,Height=200</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">1</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item11" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Correlations</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">6</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">bcfc6a25-8703-448f-8e70-0c532cd892c5</property>
                  <property name="XtraID">10</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=200@3,Height=200</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">2</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item12" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">-1</property>
                  <property name="SavedTabbed">false</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Visible</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Clustering</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">6</property>
                  <property name="XtraSavedParentID">-1</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">ff2e937e-6f6b-4626-8ef6-be9eb2a6f780</property>
                  <property name="XtraID">11</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=0@1,Y=0@3,Width=200@3,Height=200</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">3</property>
                  <property name="SavedDock">Float</property>
                </property>
                <property name="Item13" isnull="true" iskey="true">
                  <property name="DockedAsTabbedDocument">false</property>
                  <property name="Count">0</property>
                  <property name="SavedIndex">4</property>
                  <property name="SavedTabbed">true</property>
                  <property name="SavedMdiDocument">false</property>
                  <property name="SavedSizeFactor">1</property>
                  <property name="FloatSize">@3,Width=200@3,Height=200</property>
                  <property name="FloatVertical">false</property>
                  <property name="DockVertical">Default</property>
                  <property name="FloatLocation">@1,X=0@1,Y=0</property>
                  <property name="Dock">Fill</property>
                  <property name="ChildPanelOrientation">Default</property>
                  <property name="Header" />
                  <property name="Footer" />
                  <property name="AllowBorderColorBlending">false</property>
                  <property name="Tabbed">false</property>
                  <property name="TabsPosition">Bottom</property>
                  <property name="TabsScroll">false</property>
                  <property name="ImageIndex">-1</property>
                  <property name="Visibility">Hidden</property>
                  <property name="TabText" />
                  <property name="AllowGlyphSkinning">Default</property>
                  <property name="AllowCustomHeaderButtonsGlyphSkinning">Default</property>
                  <property name="Hint" />
                  <property name="Text">Key Drivers</property>
                  <property name="Options" isnull="true" iskey="true">
                    <property name="AllowFloating">true</property>
                    <property name="AllowDockLeft">true</property>
                    <property name="AllowDockRight">true</property>
                    <property name="AllowDockTop">true</property>
                    <property name="AllowDockBottom">true</property>
                    <property name="AllowDockFill">true</property>
                    <property name="AllowDockAsTabbedDocument">true</property>
                    <property name="ResizeDirection">All</property>
                    <property name="ShowMaximizeButton">true</property>
                    <property name="ShowMinimizeButton">true</property>
                    <property name="ShowAutoHideButton">true</property>
                    <property name="ShowCloseButton">true</property>
                    <property name="FloatOnDblClick">true</property>
                  </property>
                  <property name="XtraParentID">-1</property>
                  <property name="XtraSavedParentID">6</property>
                  <property name="XtraAutoHideContainerDock">Float</property>
                  <property name="ID">cdf46fa7-8210-48d9-b097-7781dd35d820</property>
                  <property name="XtraID">12</property>
                  <property name="XtraActiveChildID">-1</property>
                  <property name="XtraBounds">@1,X=3@2,Y=27@3,Width=511@3,Height=214</property>
                  <property name="OriginalSize">@3,Width=200@3,Height=200</property>
                  <property name="XtraZIndex">-1</property>
                  <property name="SavedDock">Fill</property>
                </property>
              </property>
              <property name="TopZIndexControls" iskey="true" value="12">
                <property name="Item1" type="System.String">DevExpress.XtraBars.BarDockControl</property>
                <property name="Item2" type="System.String">DevExpress.XtraBars.StandaloneBarDockControl</property>
                <property name="Item3" type="System.String">System.Windows.Forms.MenuStrip</property>
                <property name="Item4" type="System.String">System.Windows.Forms.StatusStrip</property>
                <property name="Item5" type="System.String">System.Windows.Forms.StatusBar</property>
                <property name="Item6" type="System.String">DevExpress.XtraBars.Ribbon.RibbonStatusBar</property>
                <property name="Item7" type="System.String">DevExpress.XtraBars.Ribbon.RibbonControl</property>
                <property name="Item8" type="System.String">DevExpress.XtraBars.Navigation.OfficeNavigationBar</property>
                <property name="Item9" type="System.String">DevExpress.XtraBars.Navigation.TileNavPane</property>
                <property name="Item10" type="System.String">DevExpress.XtraBars.TabFormControl</property>
                <property name="Item11" type="System.String">DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl</property>
                <property name="Item12" type="System.String">DevExpress.XtraBars.ToolbarForm.ToolbarFormControl</property>
              </property>
            </XtraSerializer>
            """), false));

        // Applies the default document layout from the XML below. It refers to the panels by name:
        // dockPanelTable goes in DocumentGroup0 and dockPanelMap in DocumentGroup1, with
        // dockPanelMap as the active document. These must be the same panels that the dock layout
        // above marks as tabbed documents, so renaming either panel requires changing the Name
        // entries here. The two groups sit side by side in a horizontal DockingContainer0. Their
        // star lengths follow the pixel lengths 1118 and 1117: 1118 / 1117.5 ≈ 1.000447 and 1117 /
        // 1117.5 ≈ 0.999553. The star lengths sum to 2, which gives a near even split.
        documentManager1.View.RestoreLayoutFromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
            """
            <XtraSerializer version="1.0" application="TabbedView">
              <property name="#LayoutVersion" />
              <property name="#LayoutScaleFactor">@1,Width=1@1,Height=1</property>
              <property name="DocumentProperties" isnull="true" iskey="true" />
              <property name="Orientation">Horizontal</property>
              <property name="DocumentGroupProperties" isnull="true" iskey="true" />
              <property name="EnableFreeLayoutMode">Default</property>
              <property name="EnableStickySplitters">Default</property>
              <property name="CustomResizeZoneThickness">0</property>
              <property name="Style">Default</property>
              <property name="FloatDocumentsAlwaysOnTop">Default</property>
              <property name="FloatingDocumentContainer">Default</property>
              <property name="LoadingIndicatorProperties" isnull="true" iskey="true" />
              <property name="DocumentSelectorProperties" isnull="true" iskey="true" />
              <property name="WindowsDialogProperties" isnull="true" iskey="true" />
              <property name="Items" iskey="true" value="7">
                <property name="Item1" isnull="true" iskey="true">
                  <property name="ParentName">DocumentGroup0</property>
                  <property name="IsSelected">true</property>
                  <property name="Index">0</property>
                  <property name="WindowState">Normal</property>
                  <property name="Pinned">false</property>
                  <property name="Properties" isnull="true" iskey="true">
                    <property name="AllowFloatOnDoubleClick">False</property>
                    <property name="AllowClose">True</property>
                    <property name="AllowFloat">True</property>
                  </property>
                  <property name="IsFloating">false</property>
                  <property name="Location">@3,X=607@3,Y=191</property>
                  <property name="Size">@4,Width=1116@3,Height=976</property>
                  <property name="IsActive">false</property>
                  <property name="Name">dockPanelTable</property>
                  <property name="TypeName">Document</property>
                </property>
                <property name="Item2" isnull="true" iskey="true">
                  <property name="ParentName">DocumentGroup1</property>
                  <property name="IsSelected">true</property>
                  <property name="Index">0</property>
                  <property name="WindowState">Normal</property>
                  <property name="Pinned">false</property>
                  <property name="Properties" isnull="true" iskey="true">
                    <property name="AllowFloatOnDoubleClick">False</property>
                    <property name="AllowClose">True</property>
                    <property name="AllowFloat">True</property>
                  </property>
                  <property name="IsFloating">false</property>
                  <property name="Location">@4,X=1450@3,Y=590</property>
                  <property name="Size">@4,Width=1115@3,Height=976</property>
                  <property name="IsActive">true</property>
                  <property name="Name">dockPanelMap</property>
                  <property name="TypeName">Document</property>
                </property>
                <property name="Item3" isnull="true" iskey="true">
                  <property name="Parent">Root</property>
                  <property name="Element" isnull="true" />
                  <property name="Orientation">Horizontal</property>
                  <property name="Index">0</property>
                  <property name="Length" isnull="true" iskey="true">
                    <property name="UnitValue">1</property>
                    <property name="UnitType">Star</property>
                  </property>
                  <property name="Name">DockingContainer0</property>
                  <property name="TypeName">DockingContainer</property>
                </property>
                <property name="Item4" isnull="true" iskey="true">
                  <property name="Parent">DockingContainer0</property>
                  <property name="Element">DocumentGroup0</property>
                  <property name="Orientation">Horizontal</property>
                  <property name="Index">0</property>
                  <property name="Length" isnull="true" iskey="true">
                    <property name="UnitValue">1.0004474272930648</property>
                    <property name="UnitType">Star</property>
                  </property>
                  <property name="Name">DockingContainer1</property>
                  <property name="TypeName">DockingContainer</property>
                </property>
                <property name="Item5" isnull="true" iskey="true">
                  <property name="Parent">DockingContainer0</property>
                  <property name="Element">DocumentGroup1</property>
                  <property name="Orientation">Horizontal</property>
                  <property name="Index">1</property>
                  <property name="Length" isnull="true" iskey="true">
                    <property name="UnitValue">0.9995525727069351</property>
                    <property name="UnitType">Star</property>
                  </property>
                  <property name="Name">DockingContainer2</property>
                  <property name="TypeName">DockingContainer</property>
                </property>
                <property name="Item6" isnull="true" iskey="true">
                  <property name="Properties" isnull="true" iskey="true" />
                  <property name="Length">1118</property>
                  <property name="Index">0</property>
                  <property name="Name">DocumentGroup0</property>
                  <property name="TypeName">DocumentGroup</property>
                </property>
                <property name="Item7" isnull="true" iskey="true">
                  <property name="Properties" isnull="true" iskey="true" />
                  <property name="Length">1117</property>
                  <property name="Index">1</property>
                  <property name="Name">DocumentGroup1</property>
                  <property name="TypeName">DocumentGroup</property>
                </property>
              </property>
            </XtraSerializer>
            """), false));
    }
}
