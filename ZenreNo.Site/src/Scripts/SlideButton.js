// The header's sliding menu: the page sets panelDomElement (the menu), slider (the button image)
// and timerlength (ms before the menu hides), then calls SetUpAnimation().
var panelDomElement, slider, timerlength = 2000, hideTimer;
function SetUpAnimation() {
    panelDomElement.style.display = 'none';
    slider.onclick = function () {
        panelDomElement.style.display = panelDomElement.style.display == 'none' ? '' : 'none';
    };
}
function PreventTimeOut() {
    if (hideTimer) window.clearTimeout(hideTimer);
}
function HideMenu() {
    PreventTimeOut();
    hideTimer = window.setTimeout(function () { panelDomElement.style.display = 'none'; }, timerlength);
}
