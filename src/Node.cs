/*
 * Clicking a node forwards it to FormLanding.instance.ClickToNode. DrawLineNode creates one line
 * for each of objNode's next nodes, starting at this node, rotated toward the next node and
 * stretched to reach it. Each line is also added to the destination node's lineNodeBehind, found
 * by id in FormLanding.nodeListAll, so nodes know their incoming lines too.
 */
using System;
using System.Collections.Generic;
using EvneLin;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Node : MonoBehaviour
{
	private bool isNextNode;

	private bool isPast;

	public int id;

	public GameObject linePrefab;

	public GameObject lineParent;

	public GalaxyEnemyNode objNode;

	public LineNode[] lineNode;

	public List<LineNode> lineNodeBehind;

	public void Awake()
	{
		base.gameObject.GetComponent<Button>().onClick.AddListener(delegate
		{
			FormLanding.instance.ClickToNode(this);
		});
	}

	public void DrawLineNode()
	{
		if (objNode.nextNodes.Length <= 0)
		{
			return;
		}
		// Lines already exist, so a repeat call builds no duplicate lines or behind entries.
		if (lineNode != null && lineNode.Length != 0)
		{
			return;
		}
		lineNode = new LineNode[objNode.nextNodes.Length];
		Debug.Log(name + "Có số Node là:" + objNode.nextNodes.Length);
		int i = 0;
		while (i < objNode.nextNodes.Length)
		{
			lineNode[i] = UnityEngine.Object.Instantiate<GameObject>(linePrefab).GetComponent<LineNode>();
			lineNode[i].idStart = id;
			lineNode[i].idEnd = objNode.nextNodes[i].GetComponent<Node>().id;
			lineNode[i].transform.SetParent(lineParent.transform);
			lineNode[i].transform.position = base.transform.position;
			lineNode[i].transform.localScale = Vector3.one;
			lineNode[i].transform.rotation = Quaternion.Euler(0f, 0f, Utils.Get2DRotationToward(objNode.nextNodes[i].transform.position, base.transform.position));
			// Dividing by lossyScale.x turns world distance into local width; a 200-unit gap at
			// scale 2 gives width 100.
			lineNode[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((objNode.nextNodes[i].transform.position - base.transform.position).magnitude / lineNode[i].GetComponent<RectTransform>().lossyScale.x, lineNode[i].GetComponent<RectTransform>().sizeDelta.y);
			Debug.Log(name + "-" + FormLanding.nodeListAll[lineNode[i].idEnd].name);
			if (FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind == null)
			{
				FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind = new List<LineNode>();
			}
			FormLanding.nodeListAll[lineNode[i].idEnd].lineNodeBehind.Add(lineNode[i]);
			i++;
		}
	}
}
