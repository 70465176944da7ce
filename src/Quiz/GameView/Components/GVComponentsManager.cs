/*
 * Collects the GVComponents under it by m_key when it wakes, and shows or hides them by key
 * through a static instance. Showing moves a component to m_showPosition. Hiding reparents it
 * under the manager and lets the component restore its own saved position.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Quiz.GameView.Components
{
public class ComponentId
{
    public const string VERSUS_HEADER_SOLO = "VERSUS SOLO";
    public const string VERSUS_HEADER_MULTI = "VERSUS MULTI";
}

public class GVComponentsManager : GameBehaviour
{
    public static GVComponentsManager instance;

    public Vector3 m_showPosition;

    private IDictionary<string, GVComponent> m_components;

    /// <summary>
    /// Each Awake overwrites instance, so the last manager to wake is the one reached through it.
    /// </summary>
    internal void Awake() { instance = this; }

    internal override void VAwake()
    {
        base.VAwake();
        GetComponents();
    }

    public GVComponent ShowComponent(string key)
    {
        // Unknown keys return null from ShowComponent and are ignored by HideComponent.
        if (m_components.ContainsKey(key))
        {
            GVComponent component = m_components[key];
            component.VShow();
            component.transform.position = m_showPosition;
            return component;
        }
        else
            return null;
    }

    public void HideComponent(string key)
    {
        if (m_components.ContainsKey(key))
        {
            GVComponent component = m_components[key];
            component.transform.parent = this.transform;
            component.VHide();
        }
    }

    private void GetComponents()
    {
        m_components = new Dictionary<string, GVComponent>();
        // Called without arguments, GetComponentsInChildren skips inactive children. A duplicate
        // or null key makes Add throw; the error is logged and the first entry keeps the key. The
        // rejected component is still initialized and deactivated.
        foreach (GVComponent component in GetComponentsInChildren<GVComponent>())
        {
            try
            {
                m_components.Add(component.m_key, component);
            }
            catch (System.Exception e)
            {
                GameManager.instance.LogWarning("Exception occured when trying to add a new component ;" + e.Message, this);
            }
            component.VInitialize();
            component.gameObject.SetActive(false);
        }
    }
}
}
