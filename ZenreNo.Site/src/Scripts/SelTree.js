// SelTree: a node dropped on the other tree moves there (with its children when multiLevel).
function clientSideEdit(firstTreeView, secondTreeView, multiLevel, args) {
    var node = args.get_sourceNode();
    var dest = args.get_destNode();
    var target = dest.get_treeView() == secondTreeView ? secondTreeView : firstTreeView;
    target.trackChanges();
    node.get_parent().get_nodes().remove(node);
    if (!multiLevel) node.get_nodes().clear();
    target.get_nodes().add(node);
    target.commitChanges();
}
