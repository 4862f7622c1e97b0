/*
 * Models one node of the user-details tree: a display text, a kind, a name, an optional object
 * grant and an observable list of children. Builders grow the tree with Add, AddInfo, AddLazy and
 * AddEmptyMarker, and IsLazy marks nodes whose children have not been loaded yet. FindLazyNodes
 * gathers the nodes still waiting to be loaded, and ExpandAll opens every node already in the
 * subtree.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.UserDetails;

/// <summary>
/// Um nó da árvore de detalhes do usuário. Nós lazy só têm os filhos carregados
/// quando são expandidos.
/// </summary>
public sealed partial class UserTreeNode : ObservableObject
{
    public string Text { get; }
    public UserTreeNodeKind Kind { get; }
    public string Name { get; }
    public ObjectPrivilegeGrant? Grant { get; }
    public ObservableCollection<UserTreeNode> Children { get; } = [];

    [ObservableProperty] public partial bool IsLazy { get; set; }
    [ObservableProperty] public partial bool IsExpanded { get; set; }
    public bool IsMuted { get; }

    public UserTreeNode(string text, UserTreeNodeKind kind = UserTreeNodeKind.Info,
        string name = "", ObjectPrivilegeGrant? grant = null,
        bool isLazy = false, bool isMuted = false)
    {
        Text = text;
        Kind = kind;
        Name = name;
        Grant = grant;
        IsLazy = isLazy;
        IsMuted = isMuted;
    }

    /// <summary>
    /// Returns the child itself, so a caller can keep adding nodes under it in a single expression.
    /// </summary>
    public UserTreeNode Add(UserTreeNode child)
    {
        Children.Add(child);
        return child;
    }

    public UserTreeNode AddInfo(string text) => Add(new UserTreeNode(text));

    public void AddLazy(string text, UserTreeNodeKind kind, string name)
        => Add(new UserTreeNode(text, kind, name, isLazy: true));

    /// <summary>Adiciona um filho "vazio" informativo, como "(não há tablespace específico)".</summary>
    public void AddEmptyMarker(string text)
    {
        // The marker is added only when the node still has no children, so calling this after
        // filling a branch does nothing.
        if (Children.Count == 0)
        {
            Add(new UserTreeNode($"({text})", isMuted: true));
        }
    }

    /// <summary>Percorre a subárvore procurando nós que ainda não foram expandidos.</summary>
    public IEnumerable<UserTreeNode> FindLazyNodes()
    {
        // A lazy node is yielded without visiting its children, so only the topmost lazy node on
        // each path is reported; lazy nodes below it show up only after it stops being lazy.
        if (IsLazy)
        {
            yield return this;
        }
        else
        {
            foreach (var child in Children.SelectMany(c => c.FindLazyNodes()))
            {
                yield return child;
            }
        }
    }

    public void ExpandAll()
    {
        // Recursive: sets IsExpanded on this node and on every descendant already in Children,
        // lazy ones included, without loading anything.
        IsExpanded = true;
        foreach (var child in Children)
        {
            child.ExpandAll();
        }
    }

    public override string ToString() => Text;
}
