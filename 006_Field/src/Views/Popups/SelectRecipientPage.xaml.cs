/*
 * Shows a popup where the user picks notification recipients from a tree. The constructor wraps
 * the given recipient data and chat mode in a view model, binds it, and builds a tree whose root
 * holds a single Management group node with one child per management item. Clicks anywhere in the
 * tree arrive through the root's DescendantClicked event, which flips selection on both the tree
 * node and the matching recipient item so the two stay in step. The view model's
 * RecipientsSelected event is forwarded to this page's subscribers, and DisposePage detaches both
 * handlers.
 */
using System;
using System.Linq;
using Common.Controls;
using Common.Controls.Tree;
using Common.Models;
using Common.Utilities;
using Field.Service;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SelectRecipientPage : ExtendedPopupPage
  {
    public event EventHandler<APP_ActivityItemNotificationData> RecipientsSelected;
    private readonly SelectRecipientViewModel ViewModel;
    private ExtendedTreeNode RootNode;

    private const string PREVIOUS_CREWS = "PreviousCrews";
    private const string NEXT_CREWS = "NextCrews";
    private const string MANAGEMENT = "Management";

    public SelectRecipientPage(APP_ActivityItemNotificationData recipients, ChatMode mode)
    {
      // BindingContext is set before InitializeComponent so XAML bindings resolve against the view
      // model, and the tree root is assigned only afterwards because the named TreeView element
      // exists once InitializeComponent has run.
      ViewModel = new SelectRecipientViewModel(recipients, mode);
      BindingContext = ViewModel;
      InitializeComponent();
      TreeView.Root = GetTreeViewRoot();
      ViewModel.RecipientsSelected += ViewModel_RecipientsSelected;
    }

    private ExtendedTreeNode GetTreeViewRoot()
    {
      var recipients = ViewModel.Recipients;
      // The group node can be selected or enabled only when there is at least one management item,
      // and it starts selected only when every item is selected, so with three items of which two
      // are selected it starts unselected.
      var managementNode = new ExtendedTreeNode
      {
        Title = L.T(MANAGEMENT),
        IsSelectable = recipients.Management.Any(),
        IsEnabled = recipients.Management.Any(),
        IsSelected = recipients.Management.Any() && recipients.Management.TrueForAll(delegate(APP_ActivityItemNotificationItem crew) { return crew.IsSelected; }),
        DataObject = MANAGEMENT,
        IsExpanded = true,
        Accessory = Common.Extensions.AccessoryType.None
      };

      if (recipients.Management.Count > 0)
      {
        foreach (var item in recipients.Management)
        {
          // Each child's enabled state comes from the item's order and the current chat mode, and
          // its selection mirrors the item's own flag.
          var enabled = ManagementCrewEnabled(item.Order);
          var yourCrewNode = new ExtendedTreeNode { Title = item.Name, IsSelectable = enabled, IsEnabled = enabled, IsSelected = item.IsSelected, DataObject = item, Accessory = Common.Extensions.AccessoryType.None };
          managementNode.AddChild(yourCrewNode);
        }
      }

      RootNode = new ExtendedTreeNode { IsExpanded = true };
      RootNode.AddChild(managementNode);
      RootNode.DescendantClicked += RootNode_DescendantClicked;
      return RootNode;
    }

    /// <summary>
    /// Returns false only for the YourCrew order in NewRoadblock mode, so a YourCrew item is
    /// disabled there and enabled in every other mode.
    /// </summary>
    private bool ManagementCrewEnabled(int order)
    {
      return order != (int) APP_ActivityItemNotificationItemOrder.YourCrew || ViewModel.Mode != ChatMode.NewRoadblock;
    }

    private void RootNode_DescendantClicked(object sender, TreeNode e)
    {
      ExtendedTreeNode node = e as ExtendedTreeNode;
      ExtendedTreeNode parent = node?.Parent as ExtendedTreeNode;
      var crew = node?.DataObject as APP_ActivityItemNotificationItem;
      // A clicked node whose parent is the root is a group node and toggles all of its members,
      // and any other node is a single recipient toggled on its own.
      if (Equals(parent, RootNode))
      {
        var s = node?.DataObject as string;
        switch (s)
        {
          case PREVIOUS_CREWS:
            if (node.IsSelected)
            {
              foreach (TreeNode child in node.Children)
                (child as ExtendedTreeNode).IsSelected = false;

              foreach (var crew3 in ViewModel.Recipients.PreviousCrews)
                crew3.IsSelected = false;

              node.IsSelected = false;
            }
            else
            {
              foreach (TreeNode child in node.Children)
                (child as ExtendedTreeNode).IsSelected = true;

              foreach (var crew3 in ViewModel.Recipients.PreviousCrews)
                crew3.IsSelected = true;

              node.IsSelected = true;
            }
            break;

          case NEXT_CREWS:
            if (node.IsSelected)
            {
              foreach (TreeNode child in node.Children)
                (child as ExtendedTreeNode).IsSelected = false;

              foreach (var crew3 in ViewModel.Recipients.NextCrews)
                crew3.IsSelected = false;

              node.IsSelected = false;
            }
            else
            {
              foreach (TreeNode child in node.Children)
                (child as ExtendedTreeNode).IsSelected = true;

              foreach (var crew3 in ViewModel.Recipients.NextCrews)
                crew3.IsSelected = true;

              node.IsSelected = true;
            }
            break;

          // Only enabled children and items allowed by ManagementCrewEnabled change, so a disabled
          // YourCrew entry keeps whatever selection it had while the group flag itself still
          // flips.
          case MANAGEMENT:
            if (node.IsSelected)
            {
              foreach (TreeNode child in node.Children)
              {
                if (child.IsEnabled)
                  (child as ExtendedTreeNode).IsSelected = false;
              }

              foreach (var crew3 in ViewModel.Recipients.Management)
              {
                if (ManagementCrewEnabled(crew3.Order))
                  crew3.IsSelected = false;
              }

              node.IsSelected = false;
            }
            else
            {
              foreach (TreeNode child in node.Children)
              {
                if (child.IsEnabled)
                  (child as ExtendedTreeNode).IsSelected = true;
              }

              foreach (var crew3 in ViewModel.Recipients.Management)
              {
                if (ManagementCrewEnabled(crew3.Order))
                  crew3.IsSelected = true;
              }

              node.IsSelected = true;
            }
            break;
        }
      }
      else
      {
        // Node and recipient item are flipped together, then the parent counts as selected only
        // when all of its children are, and a child that is not an ExtendedTreeNode counts as
        // unselected.
        node.IsSelected = !node.IsSelected;
        crew.IsSelected = !crew.IsSelected;
        parent.IsSelected = parent.Children.All(delegate(TreeNode child) { return (child as ExtendedTreeNode)?.IsSelected ?? false; });
      }
    }

    private void TypeTreeView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
      // Anything that is not a tree node, including a null selection, is ignored, and a tapped
      // node is passed to its own OnClicked.
      if (!(e.SelectedItem is ExtendedTreeNode item))
        return;

      item.OnClicked();
    }

    /// <summary>
    /// The sender is passed through unchanged, so subscribers see the view model rather than this
    /// page as the sender.
    /// </summary>
    private void ViewModel_RecipientsSelected(object sender, APP_ActivityItemNotificationData e)
    {
      RecipientsSelected?.Invoke(sender, e);
    }

    protected override void DisposePage()
    {
      base.DisposePage();
      // Both handlers are removed so the tree and the view model no longer hold references to this
      // page after it is disposed.
      if (RootNode != null)
        RootNode.DescendantClicked -= RootNode_DescendantClicked;

      ViewModel.RecipientsSelected -= ViewModel_RecipientsSelected;
    }
  }
}
