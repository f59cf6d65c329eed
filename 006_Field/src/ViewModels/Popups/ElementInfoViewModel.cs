/*
 * Builds the grouped key/value lists shown in a popup about a BIM element, a room or GIS
 * attributes. Each constructor picks a source: element data read from a Lucene index on a
 * background task, room data fetched from the server when online or taken locally otherwise,
 * ready-made APP_PropertyGroup lists, or GIS attributes. Successful loads end in
 * SetPropertyGroups, which stores the groups, updates NoData, IsBusy and NoDataText, raises
 * InfoChanged when some group has entries, and calls SetStatusChanged. Element and room properties
 * are filtered by the project's whitelist settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BimServer.Shared;
using BimServer.Shared.Lucene;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Views.Popups;
using BIMProxy;
using Calbedex.GIS.Models;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
  using Common.FieldHelpers;
  using static Field.Services.WS;

  internal class ElementInfoViewModel : ViewModelBase
  {
    #region Members

    private readonly string ElementsDirName;
    private readonly int? ElementID;
    private readonly BimSelection Selection;

    #endregion // Members

    #region Public Methods

    public event EventHandler InfoChanged;

    public bool HasElementPropertyInfo
    {
      // A null ElementID compares as false, so this needs a positive ID and a null, empty or
      // whitespace ElementsDirName.
      get { return ElementID > 0 && string.IsNullOrWhiteSpace(ElementsDirName); }
    }

    public List<PropertyGroup> PropertyGroups { get; private set; }

    /// <summary>
    /// Only the Element3D case stores the ID, directory and selection; the Room case leaves them
    /// unset, and any other type loads nothing, so PropertyGroups stays null.
    /// </summary>
    public ElementInfoViewModel(ElementInfoType elementInfoType, BimSelection selection, string elementsDirName)
    {
      switch (elementInfoType)
      {
        case ElementInfoType.Room:
        LoadRoomProperties(selection);
        break;

        case ElementInfoType.Element3D:
        Load3DElementProperties(selection.ElementID, elementsDirName);
        ElementsDirName = elementsDirName;
        ElementID = selection.ElementID;
        // Selection is kept so the success handler can add click coordinates from its
        // TargetPosition.
        Selection = selection;
        break;
      }
    }

    public ElementInfoViewModel(List<APP_PropertyGroup> properties, int? elementID, string elementsDirName)
    {
      ElementsDirName = elementsDirName;
      ElementID = elementID;
      SetPropertyGroups(properties);
    }

    public ElementInfoViewModel(int elementID, string elementsDirName)
    {
      ElementsDirName = elementsDirName;
      ElementID = elementID;
      Load3DElementProperties(elementID, elementsDirName);
    }

    public ElementInfoViewModel(string roomExternalID, int buildingBaseID)
    {
      LoadRoomProperties(roomExternalID, buildingBaseID);
    }

    public ElementInfoViewModel(List<GisAttribute> gisAttributes)
    {
      LoadGisAttributes(gisAttributes);
    }

    private void Load3DElementProperties(int elementID, string elementsDirName)
    {
      // Busy and no-data flags are raised first so the view shows loading until a handler clears
      // them.
      NoData = true;
      IsBusy = true;

      // With no index directory nothing is read; passing null to SetPropertyGroups ends in NoData
      // true, and the cast picks the PropertyGroup overload.
      if (elementsDirName != null)
      {
        Task.Run(() =>
        {
          var properties =
            LuceneElementBase.GetBimElementProperties(elementsDirName, elementID, LuceneErrorHandler, true);
          // The handler sets bound properties, so the result is posted back to the main thread.
          Device.BeginInvokeOnMainThread(() => BimElementPropertiesSuccessHandler(properties));
        });
      }
      else
        SetPropertyGroups((List<PropertyGroup>)null);
    }

    private void LoadRoomProperties(string roomExternalID, int buildingBaseID)
    {
      NoData = true;
      IsBusy = true;

      Task.Run(() =>
      {
        var room = RoomUtilities.GetLuceneRoom(buildingBaseID, roomExternalID);
        Device.BeginInvokeOnMainThread(() => SetPropertyGroups(GetPropertyGroupsFromRoom(room)));
      });
    }

    /// <summary>
    /// Lucene read errors are only sent to crash reporting; popup state is not changed here.
    /// </summary>
    private void LuceneErrorHandler(Exception e)
    {
      CrashReporting.ReportError(e);
    }

    private void BimElementPropertiesSuccessHandler(List<ViewElementUI> elements)
    {
      IsBusy = false;

      // A null or empty result is treated as a failure and shows the error text instead of
      // properties.
      if (elements == null || !elements.Any())
      {
        ErrorHandler(null, null);
        return;
      }

      // Only the first returned element is shown.
      var element = elements.FirstOrDefault();
      var nativePropertyGroup = new PropertyGroup(L.T("Native properties"), element.NativesProperties.Select(ToKeyValue).Where(InWhitelistedElementProperty));
      var referencesPropertyGroup = new PropertyGroup(L.T("References"), element.References.Select(ToKeyValue).Where(InWhitelistedElementProperty));

      var propertiesPropertyGroups = new List<PropertyGroup>();
      // Named groups keep their names and unnamed ones are titled "Properties"; when there are no
      // groups, the flat Properties list forms a single group.
      if (element.PropertyGroups.Any())
        propertiesPropertyGroups = element.PropertyGroups.Select(p => new PropertyGroup(string.IsNullOrEmpty(p.Name) ? L.T("Properties") : p.Name,
                                                                                        p.Properties?.Select(ToKeyValue).Where(InWhitelistedElementProperty))).ToList();
      else
        propertiesPropertyGroups.Add(new PropertyGroup(L.T("Properties"), element.Properties.Select(ToKeyValue).Where(InWhitelistedElementProperty)));

      // Final order is native properties, references, the property groups, then click coordinates
      // if present.
      var propertyGroups = new List<PropertyGroup>
      {
        nativePropertyGroup,
        referencesPropertyGroup
      };
      propertyGroups.AddRange(propertiesPropertyGroups);

      // Only the Element3D constructor sets Selection, so the other paths never add coordinates.
      if (Selection?.TargetPosition.HasValue == true)
      {
        var coordinateProperties = GetClickCoordinates();
        propertyGroups.Add(coordinateProperties);
      }

      SetPropertyGroups(propertyGroups);
    }

    private PropertyGroup GetClickCoordinates()
    {
      // Model axes are mapped to map axes: X is East, negated Z is North and Y is Height, each
      // rounded to 3 decimals; a position (12.34567, 4.5, -7.0001) gives East 12.346, North 7,
      // Height 4.5.
      var propertyGroup = new List<KeyValuePair<string, string>>
      {
        new KeyValuePair<string, string>($"{L.T("East")} (X)", Math.Round(Selection.TargetPosition.Value.X, 3).ToString()),
        new KeyValuePair<string, string>($"{L.T("North")} (Y)", Math.Round(Selection.TargetPosition.Value.Z * -1, 3).ToString()),
        new KeyValuePair<string, string>($"{L.T("Height")} (Z)", Math.Round(Selection.TargetPosition.Value.Y, 3).ToString())
      };

      return new PropertyGroup(L.T("Click coordinates"), propertyGroup);
    }

    public string GetLuceneElementValue(string propertyName)
    {
      // ElementID must be set; it is null for the room and GIS constructors, where .Value throws.
      return LuceneElementBase.GetFieldValue(ElementsDirName, ElementID.Value, propertyName);
    }

    private void LoadRoomProperties(BimSelection selection)
    {
      NoData = true;
      IsBusy = true;

      // The server is asked only when a room is selected and the internet is available; otherwise
      // the local room is used, and a null room yields an empty list and NoData.
      if (selection.Room != null && DependencyServiceFactory.AppUtils.IsInternetAvailable())
        Bim.BeginRoomGet(selection.Building.ID, selection.Room.UniqueID, ErrorHandler, RoomPropertiesSuccessHandler);
      else
        SetPropertyGroups(GetPropertyGroupsFromRoom(selection.Room));
    }

    private void RoomPropertiesSuccessHandler(ResponseRoom r)
    {
      // Only the first returned room is used; if none is returned the popup ends with no
      // properties.
      SetRoomPropertyGroups(r.Rooms.FirstOrDefault());
    }

    private void SetRoomPropertyGroups(ViewRoom viewRoom)
    {
      IsBusy = false;

      var room = RoomUtilities.ToLuceneRoom(viewRoom);
      var propertyGroups = GetPropertyGroupsFromRoom(room);

      SetPropertyGroups(propertyGroups);
    }

    private List<PropertyGroup> GetPropertyGroupsFromRoom(BimServer.Shared.Lucene.Model.LuceneRoom room)
    {
      var propertyGroups = new List<PropertyGroup>();
      // A null room gives an empty list rather than null.
      if (room == null)
        return propertyGroups;
      propertyGroups.Add(new PropertyGroup(L.T("Room information"), RoomUtilities.GetNativeProperties(room)));

      // The Parameters group is added only when at least one parameter passes the whitelist.
      var props = RoomUtilities.GetParameters(room).Where(InWhitelistedRoomProperty).ToList();
      if (props.Any())
        propertyGroups.Add(new PropertyGroup(L.T("Parameters"), props));

      return propertyGroups;
    }

    private void LoadGisAttributes(List<GisAttribute> gisAttributes)
    {
      SetPropertyGroups(new[] { new PropertyGroup(L.T("GIS data"), gisAttributes.Select(attribute => new KeyValuePair<string, string>(attribute.Name, attribute.Value))) } .ToList());
    }

    private void SetPropertyGroups(List<APP_PropertyGroup> appPropertyGroups)
    {
      NoData = true;
      IsBusy = true;

      // A null input stays null and leads to the no-data state.
      var propertyGroups = appPropertyGroups?.Select(apg => PropertyGroup.From(apg)).ToList();
      SetPropertyGroups(propertyGroups);
    }

    private void SetPropertyGroups(List<PropertyGroup> propertyGroups)
    {
      PropertyGroups = propertyGroups;

      // Groups alone are not enough: at least one must hold a non-empty Properties list, so an
      // element whose properties were all filtered out still shows "No properties" and raises no
      // InfoChanged.
      var hasProperties = PropertyGroups?.Any(p => p.Properties?.Any() == true) == true;
      NoData = !hasProperties;
      IsBusy = false;

      // Resetting the text replaces any error text left by an earlier failure.
      NoDataText = L.T("No properties");

      if (hasProperties)
        InfoChanged?.Invoke(this, EventArgs.Empty);

      SetStatusChanged();
    }

    /// <summary>
    /// The exception and XML are ignored; NoData keeps its earlier value, so the error text is what
    /// the view shows.
    /// </summary>
    private void ErrorHandler(Exception e, XElement xml)
    {
      IsBusy = false;
      NoDataText = CalbedexUtil.GetErrorText();
      SetStatusChanged();
    }

    #endregion // Public Methods

    #region Private Methods

    private KeyValuePair<string, string> ToKeyValue(ViewElementUI.KeyValue property)
    {
      return new KeyValuePair<string, string>(property.Key, property.Value);
    }

    private bool InWhitelistedElementProperty(KeyValuePair<string,string> kv)
    {
      // A missing whitelist config or a ShowAllElementProperties that is true or null shows
      // everything; otherwise a key is kept only if it is listed, and a null list keeps all keys.
      var whitelisting = ProjectCache.Instance.ProjectConfiguration.WhitelistedProperties;
      if (whitelisting?.ShowAllElementProperties ?? true)
        return true;

      var properties = whitelisting?.ElementProperties;
      return properties?.Contains(kv.Key) ?? true;
    }

    private bool InWhitelistedRoomProperty(KeyValuePair<string, string> kv)
    {
      // Same rule as for elements, using the room flag and list; with ShowAllRoomProperties false
      // and a list of ["Area"], only "Area" survives.
      var whitelisting = ProjectCache.Instance.ProjectConfiguration.WhitelistedProperties;
      if (whitelisting?.ShowAllRoomProperties ?? true)
        return true;

      var properties = whitelisting?.RoomProperties;
      return properties?.Contains(kv.Key) ?? true;
    }

    #endregion // Private Methods

    public class PropertyGroup
    {
      public PropertyGroup(string name, IEnumerable<KeyValuePair<string, string>> properties)
      {
        Name = name;
        // Properties are copied into a new list; a null sequence stays null.
        Properties = properties?.ToList();
      }

      public string Name { get; set; }
      public List<KeyValuePair<string, string>> Properties { get; set; }

      public static PropertyGroup From(APP_PropertyGroup propertyGroup)
      {
        // The source Properties must be non-null, as they are enumerated directly.
        return new PropertyGroup(propertyGroup.Name,
          propertyGroup.Properties.Select(akv => new KeyValuePair<string, string>(akv.Key, akv.Value)).ToList());
      }
    }
  }
}
