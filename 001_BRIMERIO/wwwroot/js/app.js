// Called by the pages after every render: attaches Bootstrap tooltips to the elements that ask for
// one (data-bs-toggle="tooltip") and have none yet.
window.addTooltips = function () {
    if (!window.bootstrap) {
        return;
    }
    document.querySelectorAll('[data-bs-toggle="tooltip"]').forEach(function (element) {
        bootstrap.Tooltip.getOrCreateInstance(element);
    });
};
