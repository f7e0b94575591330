/*
 * Node with a parent link and size count; one static stack shared across instances.
 */
using System.Collections.Generic;

namespace Delaunay{
    public class Node{
        public Node parent;
        public int treeSize;
        public Node(){}

        public static Stack<Node> pool = new Stack<Node>();
    }
}
