/*
 * Packs rectangles into a growing bin held as a binary tree. Fit sizes the root to the first
 * block, then either finds a free node big enough with FindNode and claims it with SplitNode, or
 * enlarges the root through GrowNode. Occupied nodes always carry a right child and a top child
 * for the leftover space. The root field carries the tree between these calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class Packer : MonoBehaviour
{
	public class Node
	{
		public Node rightNode;
		public Node topNode;
		public float pos_x;
		public float pos_z;
		public int width;
		public int height;
		public bool isOccupied;
	}

	public class Block
	{
		public int height;
		public int width;
		public Node position;
        public string csvName;
	}

	Node root;

	public Vector2Int Fit(List<Block> blocks)
	{
		Node node;
		int length = blocks.Count;
		// An empty list leaves a 0x0 root and Fit returns (0,0); otherwise the first block exactly
		// fills the initial root, so block order shapes the layout.
		int w = length > 0 ? blocks[0].width : 0;
		int h = length > 0 ? blocks[0].height : 0;
		root = new Node()
		{
			pos_x = 0,
			pos_z = 0,
			width = w,
			height = h
		};
		for (int i=0; i<length; i++)
		{
			if ((node = FindNode(root, blocks[i].width, blocks[i].height)) != null)
			{
				blocks[i].position = SplitNode(node, blocks[i].width, blocks[i].height);
			}

			else
			{
				// GrowNode returns null when the block is both wider and taller than the current
				// root, leaving that block's position null.
				blocks[i].position = GrowNode(blocks[i].width, blocks[i].height);
			}
		}

		return (new Vector2Int(root.width, root.height));
	}

	/// <summary>
	/// Marks n as holding the block at its own corner and hangs the leftover space under it.
	/// Example: a free 4x4 node at (0,0) taking a 1x2 block gets topNode (0,2) sized 4x2 and
	/// rightNode (1,0) sized 3x2.
	/// </summary>
	public Node SplitNode(Node n, int w, int h)
	{
		n.isOccupied = true;
		n.topNode = new Node()
		{
			pos_x = n.pos_x,
			pos_z = n.pos_z + h,
			width = n.width,
			height = n.height - h
		};
		n.rightNode = new Node()
		{
			pos_x = n.pos_x + w,
			pos_z = n.pos_z,
			width = n.width - w,
			height = h
		};

		return n;
	}

	public Node FindNode(Node n, int w, int h)
	{
		if (n.isOccupied)
		{
			return (FindNode(n.rightNode, w, h) ?? FindNode(n.topNode, w, h));
		}
		else if (w <= n.width && h <= n.height)
		{
			return n;
		}
		else
		{
			return null;
		}
	}

	public Node GrowNode(int w, int h)
	{
		bool canGoRight = (w <= root.width),
		canGoDown = (h <= root.height),
		shouldGoRight = (canGoRight && (root.width >= root.height + h));

		if (canGoDown && root.height >= root.width + w)
		{
			return GrowRight(w, h);
		}
		else if (shouldGoRight)
		{
			return GrowDown(w, h);
		}
		else if (canGoDown)
		{
			return GrowRight(w, h);
		}
		else if (canGoRight)
		{
			return GrowDown(w, h);
		}
		else
		{
			return null;
		}
	}

	public Node GrowRight(int w, int h)
	{
		// root.width and root.height inside this initializer read the old root, because root is
		// reassigned only after the new node is built; the old tree becomes topNode.
		root = new Node()
		{
			isOccupied = true,
			pos_x = 0,
			pos_z = 0,
			width = root.width + w,
			height = root.height,
			topNode = root,
			rightNode = new Node()
			{
				pos_x = root.width,
				pos_z = 0,
				width = w,
				height = root.height
			}
		};

		Node node;
		if ((node = FindNode(root, w, h)) == null) return null;
		return SplitNode(node, w, h);
	}

	public Node GrowDown(int w, int h)
	{
		root = new Node()
		{
			isOccupied = true,
			pos_x = 0,
			pos_z = 0,
			width = root.width,
			height = root.height + h,

			topNode = new Node()
			{
				pos_x = 0,
				pos_z = root.height,
				width = root.width,
				height = h,
			},
			rightNode = root
		};

		Node node;
		if ((node = FindNode(root, w, h)) == null) return null;
		return SplitNode(node, w, h);
	}
}
