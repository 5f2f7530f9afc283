// Included on pages whose module has the translator turned on.
