/*
 * Description provider whose text key is set in the inspector; the attribute keeps values that
 * were saved under the name DescriptionKey.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SelectableDescription : BaseSelectableDescription
{
    [FormerlySerializedAs("DescriptionKey")]
    [SerializeField]
    private string _descriptionKey;

    public override string DescriptionKey => _descriptionKey;

    public override string[] DescriptionValues => null;
}
