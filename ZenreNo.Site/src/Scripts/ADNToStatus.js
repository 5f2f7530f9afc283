// Errors of asynchronous postbacks go to the status bar instead of an alert box.
function InitADNStatus() {
    if (window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager)
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(function (sender, args) {
            if (args.get_error()) {
                window.status = args.get_error().message;
                args.set_errorHandled(true);
            }
        });
}
