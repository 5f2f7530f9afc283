/*
 * NodeUtil is a tree node holding a type, display text, an id, a list of child nodes and a Sibling
 * link; TreeUtil holds only the root node, built from its constructor arguments.
 */
using System;
using System.Collections.Generic;

namespace ZenreNo.CRMWrapper
{
    public class NodeUtil
    {
        public NodeUtil Sibling;
        public NodeType Type;
        public List<NodeUtil> Nodes = new List<NodeUtil>();
        public String Text = string.Empty;
        public String Id = string.Empty;
        public NodeUtil()
        {
        }
        public NodeUtil(NodeType Tp)
        {
            Type = Tp;
        }
        public NodeUtil(String nm, NodeType Tp)
        {
            Type = Tp; Text = nm;
        }
        public NodeUtil(String nm, String id, NodeType Tp)
        {
            Type = Tp; Text = nm; Id = id;
        }
    }

    public class TreeUtil
    {
        public NodeUtil Node;
        public TreeUtil(String firstNodeText, NodeType tp)
        {
            this.Node = new NodeUtil(firstNodeText, tp);
        }
    }
}
