/*
 * Builds immutable snapshots of a printer status tree from mutable builders: StatusMapBuilder and
 * StatusArrayBuilder hold child builders, and StatusFieldBuilder holds one value. Callers change
 * builders and then call Build on the root, which builds every child before the parent. Each node
 * reuses its previous snapshot when nothing below it changed, and it stamps the snapshot with the
 * newest sync time of itself and its children. After SetRemoved(true), the next Build publishes
 * null and fires NodeRemoved. Subscriptions made on a snapshot are forwarded to its builder, so
 * later snapshots also reach the subscriber.
 */
namespace Valrenia.POVX.Printers.Status;

using Valrenia.POVX.Logs;
using Print;
using System.Collections.ObjectModel;

public sealed class NodeRemovedEventArgs : EventArgs
{
  public string RemovedNodeId { get; }

  public NodeRemovedEventArgs(string nodeId)
  {
    RemovedNodeId = nodeId;
  }
}

public sealed class FieldUpdatedEventArgs : EventArgs
{
  public IStatusField UpdatedField { get; }

  public FieldUpdatedEventArgs(IStatusField updatedField)
  {
    UpdatedField = updatedField;
  }
}

public sealed class MapUpdatedEventArgs
{
  public IStatusMap UpdatedMap { get; }

  public MapUpdatedEventArgs(IStatusMap updatedMap)
  {
    UpdatedMap = updatedMap;
  }
}

public sealed class ArrayChangedEventArgs : EventArgs
{
  public IStatusArray UpdatedArray { get; }

  public ArrayChangedEventArgs(IStatusArray updatedArray)
  {
    UpdatedArray = updatedArray;
  }
}

public readonly struct ArrayChange
{
  public ArrayChangeType ChangeType { get; }
  public int Index { get; }
  public IStatusNode Item { get; }
}

/// <summary>
/// Records where a builder sits in its parent: a key location uses index -1, and an index location
/// uses a null id.
/// </summary>
public readonly struct ParentNodeLocation
{
  public readonly StatusNodeBuilder parentBuilder;
  /// <summary> The ID of the node that is on the parent id map </summary>
  public readonly string idInParent;
  public readonly int indexInParent;

  private ParentNodeLocation(StatusNodeBuilder parent, string id, int index)
  {
    parentBuilder = parent;
    idInParent = id;
    indexInParent = index;
  }

  public static ParentNodeLocation InMap(StatusMapBuilder mapBuilder, string id) => new(mapBuilder, id, -1);
  public static ParentNodeLocation InArray(StatusMapBuilder mapBuilder, int index) => new(mapBuilder, null, index);
}

/// <summary>
/// Publishes properties copy-on-write: Build wraps the live dictionary, so the next Set first
/// copies it, and the dictionary already handed out stays unchanged.
/// </summary>
public class PropertiesBuilder
{
  private Dictionary<string, IStatusValue> properties;
  private IReadOnlyDictionary<string, IStatusValue> publishedProperties;
  private bool changedSincePublishing;

  public PropertiesBuilder()
  {
    properties = new Dictionary<string, IStatusValue>();
    // Starts as changed, so the first Build publishes an empty dictionary instead of returning the
    // still-null publishedProperties.
    changedSincePublishing = true;
  }

  public void Set(string name, IStatusValue value)
  {
    CopyBeforeChange();
    // Remove then Add replaces an existing name; Add alone would throw on a duplicate key.
    _ = properties.Remove(name);
    properties.Add(name, value);
  }

  public bool HasChanges() => changedSincePublishing;

  private void CopyBeforeChange()
  {
    if (!changedSincePublishing)
    {
      properties = new Dictionary<string, IStatusValue>(properties);
      changedSincePublishing = true;
    }
  }

  public IReadOnlyDictionary<string, IStatusValue> Build()
  {
    // With no Set since the last Build, the same published instance is returned again.
    if (!changedSincePublishing) return publishedProperties;
    changedSincePublishing = false;
    return publishedProperties = new ReadOnlyDictionary<string, IStatusValue>(properties);
  }
}

/// <summary>
/// Keeps children by position; children that build to null are left out of the published list, so
/// published indexes can differ from builder indexes.
/// </summary>
public class StatusArrayBuilder : StatusNodeBuilder
{
  private event EventHandler<ArrayChangedEventArgs> ArrayUpdated;
  private readonly NodesArrayBuilder nodesArrayBuilder = new();

  public StatusArrayBuilder(IPrinter printer, string mapId, bool? isNotifiable = null)
      : base(printer, mapId, isNotifiable) { }

  public void AddNode(StatusNodeBuilder subnode)
  {
    nodesArrayBuilder.AddNode(subnode);
  }

  /// <summary>
  /// The index counts every held builder, including removed ones; an out-of-range index makes
  /// List.RemoveAt throw.
  /// </summary>
  public void RemoveNode(int index)
  {
    nodesArrayBuilder.RemoveNode(index);
  }

  public override IStatusNode Build(bool triggerUpdateEvents)
  {
    // A removed node publishes null once; later calls find publishedNode already null and return
    // null without firing events.
    if (isRemoved)
    {
      if (publishedNode != null)
      {
        publishedNode = null;
        if (triggerUpdateEvents) TriggerUpdateEvents();
      }
      return publishedNode;
    }
    else if (!HasChanges() && publishedNode != null) return publishedNode;

    hasChanges = false;
    IReadOnlyList<IStatusNode> nodes = nodesArrayBuilder.Build(triggerUpdateEvents);
    // The published time is the newest of this node's own time and its children's times, e.g. own
    // 1000 and children 1500 and 1200 give 1500; -1 means no time was set.
    var lastSync = Math.Max(lastSyncTime, nodesArrayBuilder.latestNodeChange);
    publishedNode = new StatusArray(this, id, isNotifiable, lastSync, propertiesBuilder.Build(), nodes);
    if (triggerUpdateEvents)
    {
      TriggerUpdateEvents();
    }
    return publishedNode;
  }

  public override bool HasChanges() => base.HasChanges() || nodesArrayBuilder.HasChanges();

  /// <summary>
  /// The base fires NodeRemoved for a null snapshot, and ArrayUpdated fires for a non-null one, so
  /// only one of the two runs per call.
  /// </summary>
  public override void TriggerUpdateEvents()
  {
    base.TriggerUpdateEvents();
    if (publishedNode is StatusArray published)
    {
      ArrayUpdated?.Invoke(printer, new ArrayChangedEventArgs(published));
    }
  }

  /// <summary>
  /// Searches the tree for the builder whose id equals subtreeRootId and adds it and every
  /// descendant to result by id. leavesOnly skips container builders. Duplicate ids make
  /// Dictionary.Add throw.
  /// </summary>
  public override void ListSubtreeNodes(Dictionary<string, StatusNodeBuilder> result, string subtreeRootId,
      bool subtreeFound, bool leavesOnly)
  {
    subtreeFound |= subtreeRootId == id;
    if (subtreeFound && !leavesOnly)
    {
      result.Add(id, this);
    }
    foreach (StatusNodeBuilder builder in nodesArrayBuilder.builders)
    {
      builder.ListSubtreeNodes(result, subtreeRootId, subtreeFound, leavesOnly);
    }
  }
  private class StatusArray : IStatusArray
  {
    private readonly StatusArrayBuilder builder;

    public StatusArray(StatusArrayBuilder builder, string id, bool? isNotifiable, long lastSyncTime,
        IReadOnlyDictionary<string, IStatusValue> properties, IReadOnlyList<IStatusNode> items)
    {
      this.builder = builder;
      Id = id;
      IsNotifiable = isNotifiable;
      LastSyncTime = lastSyncTime;
      Properties = properties;
      Items = items;
    }

    public string Id { get; }
    public bool? IsNotifiable { get; }
    public long? LastSyncTime { get; }
    public IReadOnlyDictionary<string, IStatusValue> Properties { get; }
    public IReadOnlyList<IStatusNode> Items { get; }

    event EventHandler<NodeRemovedEventArgs> IStatusNode.NodeRemoved
    {
      add => builder.NodeRemoved += value;
      remove => builder.NodeRemoved -= value;
    }
    event EventHandler<ArrayChangedEventArgs> IStatusArray.ArrayUpdated
    {
      add
      {
        builder.ArrayUpdated += value;
        // A subscriber that attaches through a snapshot that is no longer the builder's latest is
        // called at once with that older snapshot, and it then receives later updates from the
        // builder.
        if (builder.publishedNode != this)
        {
          value.Invoke(builder.printer, new ArrayChangedEventArgs(this));
        }
      }
      remove => builder.ArrayUpdated -= value;
    }
  }
  /// <summary>
  /// latestNodeChange holds the newest LastSyncTime among the children published by the last Build.
  /// </summary>
  private class NodesArrayBuilder
  {
    internal readonly List<StatusNodeBuilder> builders;
    private bool structureChanged;
    public IReadOnlyList<IStatusNode> publishedNodes;
    public long latestNodeChange = -1;

    public NodesArrayBuilder()
    {
      builders = [];
      structureChanged = true;
    }

    public void AddNode(StatusNodeBuilder nodeBuilder)
    {
      // Duplicates are detected by builder instance, not by id, so two distinct builders with the
      // same id are both accepted.
      if (builders.Contains(nodeBuilder))
      {
        throw new ArgumentException($"Status node with id '{nodeBuilder?.id}' already exists in the array");
      }

      builders.Add(nodeBuilder);
      structureChanged = true;
    }

    public void RemoveNode(int index)
    {
      builders.RemoveAt(index);
      structureChanged = true;
    }

    public IReadOnlyList<IStatusNode> Build(bool triggerUpdateEvents)
    {
      // Rebuilds when the list changed or any child reports changes; every child's Build is then
      // called, and unchanged children return their cached snapshot.
      if (!HasChanges() && publishedNodes != null) return publishedNodes;
      structureChanged = false;
      latestNodeChange = -1;
      List<IStatusNode> nodes = [];
      foreach (var nodeBuilder in builders)
      {
        var node = nodeBuilder.Build(triggerUpdateEvents);
        // A null snapshot means the child is removed; it stays in builders but is omitted from the
        // published list.
        if (node != null)
        {
          nodes.Add(node);
          latestNodeChange = Math.Max(latestNodeChange, node.LastSyncTime ?? -1);
        }
      }

      publishedNodes = new ReadOnlyCollection<IStatusNode>(nodes);
      return publishedNodes;
    }
    /// <summary>
    /// Recursive, so a change anywhere below makes every ancestor rebuild on its next Build.
    /// </summary>
    public bool HasChanges()
    {
      if (structureChanged) return true;
      foreach (StatusNodeBuilder builder in builders)
      {
        if (builder.HasChanges()) return true;
      }
      return false;
    }
  }
}

public class StatusFieldBuilder<T> : StatusNodeBuilder
{
  private T value;

  private event EventHandler<FieldUpdatedEventArgs> ValuesUpdated;

  public StatusFieldBuilder(IPrinter printer, string fieldId, bool? isNotifiable)
    : base(printer, fieldId, isNotifiable)
  { }

  public StatusFieldBuilder<T> SetValue(T value)
  {
    bool equal;
    // equal holds true when the values differ; Equals(object, object) handles null on either side.
    equal = !Equals(this.value, value);
    // The comparison runs outside the lock; only the assignment, the timestamp and the flag are
    // set under it.
    lock (locker)
    {
      if (equal)
      {
        PLog.VT($"Field {id}: [{this.value}]=>[{value}]");
        this.value = value;
      }
      // The time advances even for an unchanged value, so repeated identical readings still raise
      // LastSyncTime here and in every ancestor.
      lastSyncTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
      hasChanges = true; // If this method is called, consider that there might be
      // changes even if the value remains the same.
    }
    return this;
  }

  public override IStatusNode Build(bool triggerUpdateEvents)
  {
    if (isRemoved)
    {
      if (publishedNode != null)
      {
        publishedNode = null;
        if (triggerUpdateEvents) TriggerUpdateEvents();
      }
      return publishedNode;
    }
    else if (!HasChanges() && publishedNode != null) return publishedNode;

    hasChanges = false;
    publishedNode = new StatusField(this, id, value, isNotifiable, lastSyncTime, propertiesBuilder.Build());
    if (triggerUpdateEvents) TriggerUpdateEvents();
    return publishedNode;
  }

  public override void TriggerUpdateEvents()
  {
    base.TriggerUpdateEvents();
    if (publishedNode is StatusField published)
    {
      ValuesUpdated?.Invoke(printer, new FieldUpdatedEventArgs(published));
    }
  }

  /// <summary>
  /// A field is added when it is the root or lies inside the subtree; leavesOnly never excludes it.
  /// </summary>
  public override void ListSubtreeNodes(Dictionary<string, StatusNodeBuilder> result, string subtreeRootId,
      bool subtreeFound, bool leavesOnly)
  {
    if (subtreeFound || subtreeRootId == id)
    {
      result.Add(id, this);
    }
  }

  private class StatusField : IStatusField
  {
    private readonly StatusFieldBuilder<T> builder;

    public StatusField(StatusFieldBuilder<T> builder, string id, T value, bool? isNotifiable,
        long lastSyncTime, IReadOnlyDictionary<string, IStatusValue> properties)
    {
      this.builder = builder;
      Id = id;
      Value = new StatusValue<T>(value);
      Properties = properties;
      IsNotifiable = isNotifiable;
      LastSyncTime = lastSyncTime;
    }

    public string Id { get; }
    public bool? IsNotifiable { get; }
    public long? LastSyncTime { get; }
    public IStatusValue Value { get; }
    public IReadOnlyDictionary<string, IStatusValue> Properties { get; }

    event EventHandler<NodeRemovedEventArgs> IStatusNode.NodeRemoved
    {
      add => builder.NodeRemoved += value;
      remove => builder.NodeRemoved -= value;
    }
    event EventHandler<FieldUpdatedEventArgs> IStatusField.FieldUpdated
    {
      add
      {
        builder.ValuesUpdated += value;
        if (builder.publishedNode != this)
        {
          value.Invoke(builder.printer, new FieldUpdatedEventArgs(this));
        }
      }
      remove => builder.ValuesUpdated -= value;
    }
  }
}

/// <summary>
/// Keys are chosen by the caller and need not match the child's id; the example below stores id
/// "power.battery_percentage" under the key "battery_percentage".
/// </summary>
public class StatusMapBuilder : StatusNodeBuilder
{
  private event EventHandler<MapUpdatedEventArgs> MapUpdated;
  private readonly NodesMapBuilder nodeMapBuilder = new();

  public StatusMapBuilder(IPrinter printer, string mapId, bool? isNotifiable = null)
      : base(printer, mapId, isNotifiable) { }

  public void AddNode(string id, StatusNodeBuilder subnode)
  {
    nodeMapBuilder.AddNode(id, subnode);
  }

  /// <summary>
  /// An unknown key is ignored; only a successful removal marks the structure changed.
  /// </summary>
  public void RemoveNode(string id)
  {
    _ = nodeMapBuilder.RemoveNode(id);
  }

  public override IStatusNode Build(bool triggerUpdateEvents)
  {
    if (isRemoved)
    {
      if (publishedNode != null)
      {
        publishedNode = null;
        if (triggerUpdateEvents) TriggerUpdateEvents();
      }
      return publishedNode;
    }
    else if (!HasChanges() && publishedNode != null) return publishedNode;

    hasChanges = false;
    IReadOnlyDictionary<string, IStatusNode> nodes = nodeMapBuilder.Build(triggerUpdateEvents);
    var lastSync = Math.Max(lastSyncTime, nodeMapBuilder.latestNodeChange);
    publishedNode = new StatusMap(this, id, isNotifiable, lastSync, propertiesBuilder.Build(), nodes);
    if (triggerUpdateEvents)
    {
      TriggerUpdateEvents();
    }
    return publishedNode;
  }

  public override bool HasChanges() => base.HasChanges() || nodeMapBuilder.HasChanges();

  public override void TriggerUpdateEvents()
  {
    base.TriggerUpdateEvents();
    if (publishedNode is StatusMap published)
    {
      MapUpdated?.Invoke(printer, new MapUpdatedEventArgs(published));
    }
  }

  /// <summary>
  /// The defaults allow a search from the root with two arguments, e.g. ListSubtreeNodes(result,
  /// "power") on the example tree adds power, power.battery_percentage and power.power_connected;
  /// with leavesOnly it adds only the two fields.
  /// </summary>
  public override void ListSubtreeNodes(Dictionary<string, StatusNodeBuilder> result, string subtreeRootId,
      bool subtreeFound = false, bool leavesOnly = false)
  {
    subtreeFound |= subtreeRootId == id;
    if (subtreeFound && !leavesOnly)
    {
      result.Add(id, this);
    }
    foreach (StatusNodeBuilder builder in nodeMapBuilder.builders.Values)
    {
      builder.ListSubtreeNodes(result, subtreeRootId, subtreeFound, leavesOnly);
    }
  }

  private class StatusMap : IStatusMap
  {
    private readonly StatusMapBuilder builder;

    public StatusMap(StatusMapBuilder builder, string id, bool? isNotifiable, long lastSyncTime,
        IReadOnlyDictionary<string, IStatusValue> properties, IReadOnlyDictionary<string, IStatusNode> items)
    {
      this.builder = builder;
      Id = id;
      IsNotifiable = isNotifiable;
      LastSyncTime = lastSyncTime;
      Properties = properties;
      Items = items;
    }
    public string Id { get; }
    public bool? IsNotifiable { get; }
    public long? LastSyncTime { get; }
    public IReadOnlyDictionary<string, IStatusValue> Properties { get; }
    public IReadOnlyDictionary<string, IStatusNode> Items { get; }

    event EventHandler<NodeRemovedEventArgs> IStatusNode.NodeRemoved
    {
      add => builder.NodeRemoved += value;
      remove => builder.NodeRemoved -= value;
    }
    event EventHandler<MapUpdatedEventArgs> IStatusMap.MapUpdated
    {
      add
      {
        builder.MapUpdated += value;
        if (builder.publishedNode != this)
        {
          value.Invoke(builder.printer, new MapUpdatedEventArgs(this));
        }
      }
      remove => builder.MapUpdated -= value;
    }

  }

  private class NodesMapBuilder
  {
    internal readonly Dictionary<string, StatusNodeBuilder> builders;
    private bool structureChanged;
    public IReadOnlyDictionary<string, IStatusNode> publishedNodes;
    public long latestNodeChange = -1;

    public NodesMapBuilder()
    {
      builders = [];
      structureChanged = true;
    }

    public void AddNode(string id, StatusNodeBuilder nodeBuilder)
    {
      if (builders.ContainsKey(id))
      {
        throw new ArgumentException($"Status node with key '{id}' already exists in the map");
      }

      builders.Add(id, nodeBuilder);
      structureChanged = true;
    }

    public bool RemoveNode(string id)
    {
      // |= keeps an earlier pending structural change even when nothing is removed; the result is
      // that combined flag, not just whether id was present.
      return structureChanged |= builders.Remove(id);
    }

    public IReadOnlyDictionary<string, IStatusNode> Build(bool triggerUpdateEvents)
    {
      if (!HasChanges() && publishedNodes != null) return publishedNodes;
      structureChanged = false;
      latestNodeChange = -1;
      Dictionary<string, IStatusNode> nodes = [];
      foreach (var entry in builders)
      {
        var node = entry.Value.Build(triggerUpdateEvents);
        if (node != null)
        {
          nodes.Add(entry.Key, node);
          // A child with no sync time counts as -1.
          latestNodeChange = Math.Max(latestNodeChange, node.LastSyncTime ?? -1);
        }
      }

      publishedNodes = new ReadOnlyDictionary<string, IStatusNode>(nodes);
      return publishedNodes;
    }
    public bool HasChanges()
    {
      if (structureChanged) return true;
      foreach (StatusNodeBuilder builder in builders.Values)
      {
        if (builder.HasChanges()) return true;
      }
      return false;
    }
  }
}

/// <summary>
/// Holds the state shared by all builders. Each subclass's Build reuses the snapshot, publishes
/// null for a removed node, or rebuilds and clears hasChanges.
/// </summary>
public abstract class StatusNodeBuilder
{
  protected readonly IPrinter printer; // Can be null in unit tests
  public readonly string id;
  public readonly bool? isNotifiable;
  /// <summary>
  /// SetValue in StatusFieldBuilder is the only member that takes this lock; other members read and
  /// write state without it.
  /// </summary>
  protected object locker;
  /// <summary>
  /// -1 means no sync time yet; SetLastSyncTime only moves it forward.
  /// </summary>
  protected long lastSyncTime = -1;
  protected readonly PropertiesBuilder propertiesBuilder;
  protected bool hasChanges;
  protected bool isRemoved;
  protected IStatusNode publishedNode; // The most recently built status node

  protected StatusNodeBuilder(IPrinter printer, string id, bool? isNotifiable)
  {
    this.printer = printer;
    this.id = id;
    this.isNotifiable = isNotifiable;
    locker = new object();
    propertiesBuilder = new PropertiesBuilder();
  }

  /// <summary>
  /// Each overload wraps the value in a StatusValue of a fixed type. An existing name is replaced,
  /// and every call marks the properties changed, even for an equal value.
  /// </summary>
  public StatusNodeBuilder AddProperty(string name, bool? value)
  {
    propertiesBuilder.Set(name, new StatusValue<bool?>(value));
    return this;
  }
  public StatusNodeBuilder AddProperty(string name, decimal? value)
  {
    propertiesBuilder.Set(name, new StatusValue<decimal?>(value));
    return this;
  }
  public StatusNodeBuilder AddProperty(string name, string value)
  {
    propertiesBuilder.Set(name, new StatusValue<string>(value));
    return this;
  }
  public StatusNodeBuilder AddProperty(string name, decimal?[] values)
  {
    // ReadOnlyCollection wraps the caller's array rather than copying it, so later writes to that
    // array show through the property.
    IReadOnlyList<decimal?> properties = new ReadOnlyCollection<decimal?>(values);
    propertiesBuilder.Set(name, new StatusValue<IReadOnlyList<decimal?>>(properties));
    return this;
  }
  public StatusNodeBuilder AddProperty(string name, string[] values)
  {
    IReadOnlyList<string> properties = new ReadOnlyCollection<string>(values);
    propertiesBuilder.Set(name, new StatusValue<IReadOnlyList<string>>(properties));
    return this;
  }

  /// <summary>
  /// Older or equal times are ignored: after 1000, a call with 900 changes nothing, while 1200
  /// updates the time and marks the node changed.
  /// </summary>
  public void SetLastSyncTime(long syncTime)
  {
    if (syncTime > lastSyncTime)
    {
      lastSyncTime = syncTime;
      hasChanges = true;
    }
  }

  public abstract IStatusNode Build(bool triggerUpdateEvents);
  public IStatusNode Build() => Build(true);
  protected event EventHandler<NodeRemovedEventArgs> NodeRemoved;
  /// <summary>
  /// NodeRemoved fires only for a null snapshot, that is, after a Build of a removed node.
  /// </summary>
  public virtual void TriggerUpdateEvents()
  {
    if (publishedNode == null)
    {
      NodeRemoved?.Invoke(printer, new NodeRemovedEventArgs(id));
    }
  }

  /// <summary>
  /// A removed node counts as changed only until null has been published once; a present node
  /// counts as changed when it is flagged or its properties changed.
  /// </summary>
  public virtual bool HasChanges()
  {
    return isRemoved
      ? publishedNode != null
      : hasChanges || propertiesBuilder.HasChanges();
  }

  public abstract void ListSubtreeNodes(Dictionary<string, StatusNodeBuilder> result, string subtreeRootId,
      bool subtreeFound, bool leavesOnly);

  /// <summary>
  /// Repeating the current state does nothing; toggling marks the node changed, so the next Build
  /// publishes null or a fresh snapshot.
  /// </summary>
  public virtual StatusNodeBuilder SetRemoved(bool isRemoved)
  {
    if (this.isRemoved == isRemoved) return this;

    this.isRemoved = isRemoved;
    hasChanges = true;
    return this;
  }
}

/// <summary>
/// ValueType is the type argument T, not the runtime type of Value, e.g.
/// StatusValue&lt;decimal?&gt;(99) reports Nullable&lt;decimal&gt;.
/// </summary>
public class StatusValue<T> : IStatusValue<T>
{
  public StatusValue(T value)
  {
    Value = value;
    ValueType = typeof(T);
  }

  public T Value { get; }
  public Type ValueType { get; }
  object IStatusValue.Value => Value;
}

/// <summary>
/// Gives milliseconds since the Unix epoch in UTC, the same unit that SetValue stores.
/// </summary>
public sealed class TimestampGenerator
{
  public long GetUtcTimestampMs()
  {
    return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
  }
}

/// <summary>
/// Builds a root map "status" with a "power" map and two fields, using a null printer. The fields'
/// SetValue time is the current millisecond clock, which exceeds 123456789, so the root's published
/// LastSyncTime becomes the newer of the two field times, passed up through "power".
/// </summary>
public static class TreeBuilderExample{
	public static void BuildStatusTree()
	{
			const int battery_percentage = 99;
		StatusMapBuilder rootBuilder = new StatusMapBuilder(null, "status", null);
			rootBuilder.SetLastSyncTime(123456789);
			
			StatusMapBuilder powerBuilder = new StatusMapBuilder(null, "power", true);
			rootBuilder.AddNode("power", powerBuilder);
			
			// This is an example usage of the builder pattern. It shouldn't be necessary to keep references to the builders
			//    after their initialization like this, but it can be useful when writing e.g. unit tests.
			// The code could also be written with fewer lines by chaining builder methods and re-using one variable for all
			//    of the different builders.
			StatusFieldBuilder<decimal?> batteryPercentageBuilder =
				new StatusFieldBuilder<decimal?>(null, "power.battery_percentage", true)
					.SetValue(battery_percentage);
			powerBuilder.AddNode("battery_percentage", batteryPercentageBuilder);
			
			StatusFieldBuilder<bool?> powerConnectedBuilder =
				new StatusFieldBuilder<bool?>(null,"power.power_connected", false).SetValue(false);
			powerBuilder.AddNode("power_connected", powerConnectedBuilder);
			
			// New builders start with pending property changes, so every node builds its first
			// snapshot here; false suppresses all update events.
			IStatusNode rootNode = rootBuilder.Build(false);
	}
}
