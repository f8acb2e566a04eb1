using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// GetComponent that throws when the component is missing, naming the type and the object.
    /// </summary>
    public static T GetRequiredComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.GetRequiredComponent<T>();
    }

    public static T GetRequiredComponent<T>(this GameObject gameObject) where T : Component
    {
        var result = gameObject.GetComponent<T>();
        if (result == null)
        {
            throw new MissingComponentException(string.Format("{0} requires a {1} component", gameObject.name, typeof(T).Name));
        }

        return result;
    }
}
