/*
 * A module is set up from a style and data nodes, activated, and told of language changes.
 */
using System.Collections;
using System.Collections.Generic;

public interface IModule
{
    IEnumerator Setup(Style pStyle, List<DataNode> pNodes);

    void Activate();

    void UpdateLanguage();
}
