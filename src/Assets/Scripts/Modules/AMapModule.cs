/*
 * Abstract base for map modules: subclasses supply setup, mode switching and per-node select, show
 * and hide, while this class provides shared activation and bulk helpers. Preview and View map to
 * SetMode 0 and 1. Deactivate calls HideAll before disabling the GameObject.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public abstract class AMapModule : MonoBehaviour, IModule
{
	public abstract System.Collections.IEnumerator Setup(Style pStyle, List<DataNode> pNode);
	public abstract bool SetMode(int pMode);
	public abstract bool Select(DataNode pNode);
    public abstract bool Unselect(DataNode pNode);
    public abstract bool Show(DataNode pNode);
    public abstract bool ShowAll(List<DataNode> pAllNode = null);
	public abstract bool Hide(DataNode pNode);
    public abstract bool HideAll(List<DataNode> pAllNode = null);
    public abstract bool HideAllExcept(List<DataNode> pAllNode);

    public virtual void UpdateModule() { }

    public virtual void Activate()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// HideAll is called with no list, so what it hides depends on each subclass's HideAll.
    /// </summary>
    public virtual void Deactivate()
    {
        // Making sure no object is still displayed
        HideAll();
        // Desactivating the module
        gameObject.SetActive(false);
    }
	public virtual void UpdateLanguage()
	{ }

    /// <summary>
    /// Mode 0 is preview and mode 1 is view; each returns whatever SetMode returns.
    /// </summary>
    public virtual bool Preview()
    {
        return SetMode(0);
    }

    public virtual bool View()
    {
        return SetMode(1);
    }

    /// <summary>
    /// A null list changes nothing; the result is true whatever each Select or Unselect returns.
    /// </summary>
    public virtual bool SelectAll(List<DataNode> pAllNode = null)
	{
        if(pAllNode != null)
            for (int i = 0; i < pAllNode.Count; i++)
            {
                Select(pAllNode[i]);
            }
		return true;
	}

    public virtual bool UnselectAll(List<DataNode> pAllNode = null)
    {
        if (pAllNode != null)
            for (int i = 0; i < pAllNode.Count; i++)
            {
                Unselect(pAllNode[i]);
            }
        return true;
    }
}
