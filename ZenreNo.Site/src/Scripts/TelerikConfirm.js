// Confirm prompts of the portal's buttons: clientConfirm(ajaxManagerId, message, event, ..., title).
function ConfirmLoadHandler() {
}
function clientConfirm(managerId, msg, ev, w, h, callback, title) {
    return window.confirm(msg);
}
