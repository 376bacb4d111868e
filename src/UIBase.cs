/*
 * Base for UI panels: Hide and Show only toggle the GameObject, while Close passes the panel to
 * UIManager, which destroys it. UIBase<T> gives each panel type a static Open.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]
public abstract class UIBase : MonoBehaviour
{
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        UIManager.I.Close(this);
    }
}
public abstract class UIBase<T> : UIBase where T : UIBase
{
    public static async UniTask<T> Open()
    {
        return await UIManager.I.Open<T>();
    }
}
