window.received = [];
window.opened = [];
window.pushToUI = function (msg) {
    window.received.push(msg);
    if (msg.route === '/open-project') { window.opened.push(msg.data); }
    if (msg.route === '/back') { window.opened.pop(); }
};
window.initApp = function (data) { window.received.push(data); };
window.canAppHistoryBack = function () { return window.opened.length > 0; };
