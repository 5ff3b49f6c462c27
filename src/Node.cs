/*
 * Defines a behavior tree node that links to a parent and an optional child list, records its
 * depth relative to the node it was added under, and can force or invert its boolean result
 * through an output modifier. NodeState holds per-node progress (node, current child index,
 * result, yield count) and can be reset for reuse. The base Execute simply reports true through
 * the context.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
    public class Node
    {
        /// <summary>
        /// Shared by all nodes and incremented by both constructors, never decremented, so it
        /// counts nodes ever created rather than live ones.
        /// </summary>
        private static int instanceID = 0;
        public static int InstanceID
        {
            get { return instanceID; }
        }

        public Node parent = null;
        protected List<Node> children = null;

        private NodeModifier outModifier = NodeModifier.None;
        public NodeModifier OutModifier
        {
            get { return outModifier; }
            set { outModifier = value; }
        }
        public int Depth
        {
            get { return depth; } 
        }
        /// <summary>
        /// Stays -1 until AddChild or SetDepth assigns it, so an unattached root keeps -1 and its
        /// direct children get 0.
        /// </summary>
        protected int depth = -1;
        public Node()
        {
            instanceID++;
            nodeName = this.GetType().ToString();
        }
        public Node(string nodeName)
        {
            instanceID++;
            this.nodeName = nodeName;
        }
        public virtual FlowControl Execute(IContext context)
        {
            return context.Return(true);
        }
        protected string nodeName;
        public string Name
        {
            get { return nodeName; }
        }

        public Node Parent
        {
            get { return parent; }
        }
        public Node GetChild(int index)
        {
            if (children == null)
                return null;
            else
                return children[index];
        }
        /// <summary>
        /// 获取子节点数(不包含子节点的子节点)
        /// </summary>
        public int GetChildCount()
        {
            return children == null ? 0 : children.Count;
        }
        public List<Node> Children
        {
            get
            {
                return children;
            }
        }
        public void SetParent(Node parent)
        {
            this.parent = parent;
        }
        public virtual void AddChild(Node node)
        {
            node.SetParent(this);
            // Depth is set once at add time and not propagated, so a subtree attached after its
            // own children were added keeps their old depths.
            node.SetDepth(depth + 1);
            if (children == null)
                children = new List<Node>(8);
            children.Add(node);
        }
        public void SetDepth(int depth)
        {
            this.depth = depth;
        }

        public override string ToString()
        {
            return nodeName != string.Empty ? nodeName : this.GetType().ToString();
        }

        /// <summary>
        /// 过滤结果
        /// </summary>
        public bool FilterOut(bool result)
        {
            // With Not, a true result becomes false; values not matched here fall through and
            // return the result unchanged.
            switch (outModifier)
            {
                case NodeModifier.None:
                    return result;
                case NodeModifier.True:
                    return true;
                case NodeModifier.False:
                    return false;
                case NodeModifier.Not:
                    return !result;
            }
            return result;
        }
    }

    /// <summary>
    /// 节点状态
    /// </summary>
    public class NodeState
    {
        private const int INVALID_INDEX = -1;
        public Node node;
        public int siblingIndex; // 当前子节点索引
        public bool result;
        public int yieldCount; // 当前已返回次数

        public NodeState()
        {
            Reset();
        }
        public void Reset()
        {
            node = null;
            // -1 means no child has been visited yet.
            siblingIndex = INVALID_INDEX;
            result = false;
            yieldCount = 0;
        }
        public bool IsNull()
        {
            return node == null;
        }
    }

}
