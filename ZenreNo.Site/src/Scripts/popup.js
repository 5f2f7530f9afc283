// link_popup(link, options): opens the link's target in a new window with the given window options.
function link_popup(link, options) {
    window.open(link.href, '_blank', options);
}
