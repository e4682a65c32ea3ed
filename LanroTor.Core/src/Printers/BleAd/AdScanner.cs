/*
 * Keeps a dictionary of status nodes to notify in step with a node's notify flag, and declares
 * scanning hooks that do nothing here. UpdateNotifiableNodes chooses by node: the id "root" covers
 * every leaf, a map or array builder covers the leaves whose id contains its own id, and any other
 * node covers only itself. Adding keeps only nodes marked notifiable, while removing ignores that
 * mark.
 */
using Valrenia.POVX.Printers.Status;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LanroTor.Core.Printers.BleAd
{
    public class AdScanner
    {
        public bool Scanning { get; set; }
        public virtual event EventHandler<AdCustomData> ScanResultReceiveEvent;

        /// <summary>
        /// 根据状态更改，更新待通知节点
        /// </summary>
        /// <param name="id"></param>
        /// <param name="node"></param>
        /// <param name="notify"></param>
        /// <param name="status"></param>
        /// <param name="notifyNodes"></param>
        public void UpdateNotifiableNodes(string id, StatusNodeBuilder node, Boolean notify, LanrotorAbstractStatus status, ConcurrentDictionary<String, StatusNodeBuilder> notifyNodes)
        {
            // Adding uses TryAdd, so a node already in the dictionary keeps its existing entry.
            if (notify)
            {
                if (id == "root")
                {
                    foreach (StatusNodeBuilder per in status.LeafNodes)
                    {
                        // An unset isNotifiable counts as false.
                        if (per.isNotifiable ?? false)
                        {
                            notifyNodes.TryAdd(per.id, per);
                        }
                    }
                }
                else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                {
                    //notify include
                    foreach (StatusNodeBuilder per in status.LeafNodes)
                    {
                        // Matching is by substring, so a node id "power" also picks leaves such as
                        // "power.level" and any other id that contains "power".
                        if (per.id.Contains(node.id))
                        {
                            if (per.isNotifiable ?? false)
                            {
                                notifyNodes.TryAdd(per.id, per);
                            }
                        }
                    }
                }
                else
                {
                    if (node.isNotifiable ?? false)
                    {
                        notifyNodes.TryAdd(node.id, node);
                    }
                }

            }
            else
            {
                if (id == "root")
                {
                    // Turning off the root drops every entry, including nodes that are not among
                    // status.LeafNodes.
                    notifyNodes.Clear();
                }
                else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                {
                    foreach (StatusNodeBuilder per in status.LeafNodes)
                    {
                        if (per.id.Contains(node.id))
                        {
                            notifyNodes.TryRemove(per.id, out _);
                        }
                    }
                }
                else
                {
                    // Removes by the id argument, not by node.id.
                    notifyNodes.TryRemove(id, out _);
                }

            }
        }
        /// <summary>
        /// Empty virtual hooks; nothing scans unless a subclass overrides them.
        /// </summary>
        public virtual void StartScan()
        {
        }

        public virtual void StopScan()
        {
        }
    }
}
