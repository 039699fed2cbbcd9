/*
 * Runs the same tree-based bin packing as Packer, with the space left below a claimed node held in
 * bottomNode. Fit seeds the root with the first block's size, places each block in the first free
 * node FindNode reports, and otherwise grows the root through GrowNode. GrowRight and GrowDown
 * wrap the old root in a larger occupied root with one fresh strip, and the shared root field
 * holds the tree between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class Packer2 : MonoBehaviour
{
	public class Node
	{
		public Node rightNode;
		public Node bottomNode;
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
				blocks[i].position = GrowNode(blocks[i].width, blocks[i].height);
			}
		}

		return (new Vector2Int(root.width, root.height));
	}

	/// <summary>
	/// Example: a free 3x3 node at (0,0) taking a 2x1 block leaves bottomNode at (0,1) sized 3x2
	/// and rightNode at (2,0) sized 1x1.
	/// </summary>
	public Node SplitNode(Node n, int w, int h)
	{
		n.isOccupied = true;

		n.bottomNode = new Node()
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
			return (FindNode(n.rightNode, w, h) ?? FindNode(n.bottomNode, w, h));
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
		// A 4x4 root and a 2x2 block make canGoRight and canGoDown true but shouldGoRight false (4
		// is less than 6), so the first two tests fail and the third calls GrowRight, giving a 6x4
		// root. Null results only when the block is both wider and taller than the root.
		bool canGoRight = (w <= root.width),
		canGoDown = (h <= root.height),
		shouldGoRight = (canGoRight && (root.width >= root.height + h));

		// Prefer the 'canGoDown' option because it builds a square sprite sheet causing less wasted space in the final sprite sheet
		// In the original implementation 'canGoDown' was 'canGoRight' here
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
		root = new Node()
		{
			isOccupied = true,
			pos_x = 0,
			pos_z = 0,
			width = root.width + w,
			height = root.height,
			bottomNode = root,
			rightNode = new Node()
			{
				pos_x = root.width,
				pos_z = 0,
				width = w,
				height = root.height
			}
		};

		Node node;
		// FindNode searches the new rightNode strip first, so the block lands there whenever h
		// fits the old height; otherwise the search falls back into the old tree under bottomNode.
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

			bottomNode = new Node()
			{
				pos_x = 0,
				pos_z = root.height,
				width = root.width,
				height = h
			},
			rightNode = root
		};

		Node node;
		if ((node = FindNode(root, w, h)) == null) return null;
		return SplitNode(node, w, h);
	}
}
