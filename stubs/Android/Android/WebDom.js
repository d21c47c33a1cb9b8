// Stands in for the browser side of Android's WebView for page scripts: window, location, document (the page's
// elements built from the parsed HTML, forms, events), timers, cookies, console and XMLHttpRequest. The host
// functions (__host_*) do the loading, HTTP and timers in the web view stand-in.
var window = this;
var self = this;
var navigator = { userAgent: 'Mozilla/5.0 (Linux; Android 10) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/83.0 Mobile Safari/537.36', language: 'en-US' };

var console = {
    log: function () { __host_log('log', Array.prototype.slice.call(arguments).join(' ')); },
    info: function () { __host_log('info', Array.prototype.slice.call(arguments).join(' ')); },
    warn: function () { __host_log('warn', Array.prototype.slice.call(arguments).join(' ')); },
    error: function () { __host_log('error', Array.prototype.slice.call(arguments).join(' ')); },
    debug: function () { }
};

function alert(message) { __host_log('alert', String(message)); }
function confirm(message) { __host_log('confirm', String(message)); return false; }
function prompt(message) { __host_log('prompt', String(message)); return null; }

function setTimeout(fn, ms) { return __host_timer(typeof fn === 'string' ? new Function(fn) : fn, ms || 0, false); }
function setInterval(fn, ms) { return __host_timer(typeof fn === 'string' ? new Function(fn) : fn, ms || 0, true); }
function clearTimeout(id) { __host_clear_timer(id || 0); }
function clearInterval(id) { __host_clear_timer(id || 0); }

function __storage() {
    var data = {};
    return {
        getItem: function (k) { return Object.prototype.hasOwnProperty.call(data, k) ? data[k] : null; },
        setItem: function (k, v) { data[k] = String(v); },
        removeItem: function (k) { delete data[k]; },
        clear: function () { data = {}; }
    };
}
var localStorage = __storage();
var sessionStorage = __storage();

var location = {
    get href() { return __host_url(); },
    set href(v) { __host_navigate('GET', String(v), null, null); },
    get protocol() { return __url_part('protocol'); },
    get host() { return __url_part('host'); },
    get hostname() { return __url_part('hostname'); },
    get port() { return __url_part('port'); },
    get pathname() { return __url_part('pathname'); },
    get search() { return __url_part('search'); },
    get hash() { return __url_part('hash'); },
    get origin() { return __url_part('protocol') + '//' + __url_part('host'); },
    assign: function (v) { __host_navigate('GET', String(v), null, null); },
    replace: function (v) { __host_navigate('GET', String(v), null, null); },
    reload: function () { __host_navigate('GET', __host_url(), null, null); },
    toString: function () { return __host_url(); }
};

function __url_part(part) {
    var m = /^([a-z][a-z0-9+.-]*:)(?:\/\/(([^\/?#:]*)(?::(\d+))?))?([^?#]*)(\?[^#]*)?(#.*)?$/i.exec(__host_url()) || [];
    switch (part) {
        case 'protocol': return m[1] || '';
        case 'host': return m[2] || '';
        case 'hostname': return m[3] || '';
        case 'port': return m[4] || '';
        case 'pathname': return m[5] || '/';
        case 'search': return m[6] || '';
        default: return m[7] || '';
    }
}

function Event(type, init) {
    this.type = type;
    this.bubbles = !!(init && init.bubbles);
    this.cancelable = !!(init && init.cancelable);
    this.defaultPrevented = false;
    this.target = null;
    this.currentTarget = null;
    this._stop = false;
}
Event.prototype.preventDefault = function () { if (this.cancelable) { this.defaultPrevented = true; } };
Event.prototype.stopPropagation = function () { this._stop = true; };

var __voidTags = { INPUT: 1, BR: 1, IMG: 1, META: 1, LINK: 1, HR: 1 };

function Node(tag, attrs, parent) {
    this.nodeName = this.tagName = tag;
    this.nodeType = tag === '#text' ? 3 : 1;
    this.attributes = attrs || {};
    this.parentNode = this.parentElement = parent || null;
    this.childNodes = [];
    this.children = [];
    this.style = {};
    this._listeners = {};
    var style = this.style;
    String((attrs && attrs.style) || '').split(';').forEach(function (rule) {
        var i = rule.indexOf(':');
        if (i > 0) { style[rule.substring(0, i).trim().replace(/-([a-z])/g, function (m, c) { return c.toUpperCase(); })] = rule.substring(i + 1).trim(); }
    });
    this._text = null;
    var a = this.attributes;
    this.id = a.id || '';
    this.name = a.name || '';
    this.className = a['class'] || '';
    this.type = (a.type || (tag === 'BUTTON' ? 'submit' : tag === 'INPUT' ? 'text' : '')).toLowerCase();
    this.value = a.value !== undefined ? a.value : '';
    this.checked = a.checked !== undefined;
    this.disabled = a.disabled !== undefined;
    this.selected = a.selected !== undefined;
    this.href = a.href !== undefined ? __host_resolve(a.href) : '';
    this.src = a.src || '';
    this.action = a.action !== undefined ? a.action : '';
    this.method = (a.method || 'get').toLowerCase();
    this.hidden = a.hidden !== undefined;
    var node = this;
    this.classList = {
        contains: function (c) { return (' ' + node.className + ' ').indexOf(' ' + c + ' ') >= 0; },
        add: function (c) { if (!this.contains(c)) { node.className = (node.className + ' ' + c).trim(); } },
        remove: function (c) { node.className = (' ' + node.className + ' ').replace(' ' + c + ' ', ' ').trim(); },
        toggle: function (c) { if (this.contains(c)) { this.remove(c); return false; } this.add(c); return true; }
    };
}

Node.prototype.getAttribute = function (n) { return this.attributes[n] !== undefined ? this.attributes[n] : null; };
Node.prototype.setAttribute = function (n, v) { this.attributes[n] = String(v); if (n === 'value' || n === 'id' || n === 'name') { this[n] = String(v); } };
Node.prototype.removeAttribute = function (n) { delete this.attributes[n]; };
Node.prototype.hasAttribute = function (n) { return this.attributes[n] !== undefined; };
Node.prototype.addEventListener = function (type, fn) { (this._listeners[type] = this._listeners[type] || []).push(fn); };
Node.prototype.removeEventListener = function (type, fn) {
    var list = this._listeners[type] || [];
    var i = list.indexOf(fn);
    if (i >= 0) { list.splice(i, 1); }
};
Node.prototype.dispatchEvent = function (e) {
    if (!e.target) { e.target = this; }
    var node = this;
    while (node) {
        e.currentTarget = node;
        var handler = node['on' + e.type];
        if (typeof handler === 'function' && handler.call(node, e) === false) { e.preventDefault(); }
        var list = (node._listeners[e.type] || []).slice();
        for (var i = 0; i < list.length; i++) { list[i].call(node, e); }
        if (!e.bubbles || e._stop) { break; }
        node = node.parentNode;
    }
    return !e.defaultPrevented;
};
Node.prototype.appendChild = function (child) {
    if (child.parentNode) { child.parentNode.removeChild(child); }
    child.parentNode = child.parentElement = this;
    this.childNodes.push(child);
    if (child.nodeType === 1) { this.children.push(child); }
    return child;
};
Node.prototype.removeChild = function (child) {
    var i = this.childNodes.indexOf(child);
    if (i >= 0) { this.childNodes.splice(i, 1); }
    i = this.children.indexOf(child);
    if (i >= 0) { this.children.splice(i, 1); }
    child.parentNode = child.parentElement = null;
    return child;
};
Node.prototype.focus = function () { };
Node.prototype.blur = function () { };
Node.prototype.getElementsByTagName = function (tag) {
    tag = tag.toUpperCase();
    return __all(this).filter(function (n) { return tag === '*' || n.tagName === tag; });
};
Node.prototype.getElementsByClassName = function (c) { return __all(this).filter(function (n) { return n.classList.contains(c); }); };
Node.prototype.querySelectorAll = function (selector) {
    var root = this;
    var result = [];
    selector.split(',').forEach(function (part) {
        var steps = part.trim().split(/\s+/);
        var scope = [root];
        steps.forEach(function (step) {
            var next = [];
            scope.forEach(function (s) {
                __all(s).forEach(function (n) { if (__matches(n, step) && next.indexOf(n) < 0) { next.push(n); } });
            });
            scope = next;
        });
        scope.forEach(function (n) { if (result.indexOf(n) < 0) { result.push(n); } });
    });
    return result;
};
Node.prototype.querySelector = function (selector) { return this.querySelectorAll(selector)[0] || null; };
Node.prototype.click = function () {
    if (this.disabled) { return; }
    var e = new Event('click', { bubbles: true, cancelable: true });
    if (!this.dispatchEvent(e)) { return; }
    if (this.tagName === 'A' && this.attributes.href !== undefined) {
        var href = this.attributes.href;
        if (/^javascript:/i.test(href)) { (new Function(decodeURIComponent(href.substring(11))))(); }
        else if (href.charAt(0) !== '#') { __host_navigate('GET', this.href, null, null); }
    } else if ((this.tagName === 'BUTTON' || this.tagName === 'INPUT') && (this.type === 'submit' || this.type === 'image') && this.form) {
        this.form.requestSubmit(this);
    } else if (this.tagName === 'INPUT' && (this.type === 'checkbox')) {
        this.checked = !this.checked;
    } else if (this.tagName === 'INPUT' && this.type === 'radio') {
        this.checked = true;
    }
};
Node.prototype.submit = function () { __submit(this, null); };
Node.prototype.requestSubmit = function (submitter) {
    var e = new Event('submit', { bubbles: true, cancelable: true });
    if (this.dispatchEvent(e)) { __submit(this, submitter || null); }
};
Node.prototype.reset = function () { };

Object.defineProperty(Node.prototype, 'textContent', {
    get: function () {
        if (this._text !== null) { return this._text; }
        if (this.nodeType === 3) { return this.nodeValue; }
        if (this.tagName === 'SCRIPT' || this.tagName === 'STYLE') { return ''; }
        return this.childNodes.map(function (c) { return c.textContent; }).join('');
    },
    set: function (v) { this._text = String(v); this.childNodes = []; this.children = []; }
});
Object.defineProperty(Node.prototype, 'innerText', {
    get: function () { return this.textContent; },
    set: function (v) { this.textContent = v; }
});
Object.defineProperty(Node.prototype, 'innerHTML', {
    get: function () { return this.textContent; },
    set: function (v) { this.textContent = String(v).replace(/<[^>]*>/g, ''); }
});
Object.defineProperty(Node.prototype, 'form', {
    get: function () {
        var n = this.parentNode;
        while (n && n.tagName !== 'FORM') { n = n.parentNode; }
        return n;
    }
});
Object.defineProperty(Node.prototype, 'elements', {
    get: function () {
        return __all(this).filter(function (n) { return n.tagName === 'INPUT' || n.tagName === 'SELECT' || n.tagName === 'TEXTAREA' || n.tagName === 'BUTTON'; });
    }
});
Object.defineProperty(Node.prototype, 'options', {
    get: function () { return this.getElementsByTagName('option'); }
});

function __all(root) {
    var out = [];
    (function walk(n) {
        for (var i = 0; i < n.children.length; i++) { out.push(n.children[i]); walk(n.children[i]); }
    })(root);
    return out;
}

function __matches(n, step) {
    var m = /^([a-zA-Z0-9*]*)((?:[#.][\w-]+|\[[^\]]+\])*)$/.exec(step);
    if (!m) { return false; }
    if (m[1] && m[1] !== '*' && n.tagName !== m[1].toUpperCase()) { return false; }
    var rest = m[2];
    var re = /#([\w-]+)|\.([\w-]+)|\[([\w-]+)(?:=["']?([^"'\]]*)["']?)?\]/g;
    var p;
    while ((p = re.exec(rest))) {
        if (p[1] && n.id !== p[1]) { return false; }
        if (p[2] && !n.classList.contains(p[2])) { return false; }
        if (p[3]) {
            var v = p[3] === 'value' ? n.value : n.getAttribute(p[3]);
            if (v === null || v === undefined || (p[4] !== undefined && String(v) !== p[4])) { return false; }
        }
    }
    return true;
}

function __value(n) {
    if (n.tagName === 'SELECT') {
        var options = n.options;
        for (var i = 0; i < options.length; i++) {
            if (options[i].selected) { return options[i].attributes.value !== undefined ? options[i].attributes.value : options[i].textContent; }
        }
        return options.length ? (options[0].attributes.value !== undefined ? options[0].attributes.value : options[0].textContent) : '';
    }
    if (n.tagName === 'TEXTAREA') { return n._edited ? n.value : (n.value || n.textContent); }
    return n.value;
}

function __submit(form, submitter) {
    var pairs = [];
    form.elements.forEach(function (n) {
        if (!n.name || n.disabled) { return; }
        if ((n.tagName === 'BUTTON' || n.type === 'submit' || n.type === 'image') && n !== submitter) { return; }
        if (n.type === 'button' || n.type === 'reset' || n.type === 'file') { return; }
        if ((n.type === 'checkbox' || n.type === 'radio') && !n.checked) { return; }
        pairs.push(encodeURIComponent(n.name).replace(/%20/g, '+') + '=' + encodeURIComponent(__value(n)).replace(/%20/g, '+'));
    });
    var action = __host_resolve(form.getAttribute('action') || __host_url());
    var method = (form.getAttribute('method') || 'get').toUpperCase();
    if (method === 'POST') {
        __host_navigate('POST', action, pairs.join('&'), 'application/x-www-form-urlencoded');
    } else {
        __host_navigate('GET', action.replace(/[?#].*$/, '') + (pairs.length ? '?' + pairs.join('&') : ''), null, null);
    }
}

var document = new Node('#document', {}, null);
document.nodeType = 9;
document.readyState = 'loading';
document.location = location;
document.defaultView = window;
Object.defineProperty(document, 'cookie', {
    get: function () { return __host_cookie(null); },
    set: function (v) { __host_cookie(String(v)); }
});
document.getElementById = function (id) { return __all(document).filter(function (n) { return n.id === id; })[0] || null; };
document.getElementsByName = function (name) { return __all(document).filter(function (n) { return n.name === name; }); };
document.createElement = function (tag) { return new Node(String(tag).toUpperCase(), {}, null); };
document.createTextNode = function (text) { var t = new Node('#text', {}, null); t.nodeValue = String(text); return t; };
window.addEventListener = function (type, fn) { document.addEventListener(type === 'load' ? '__load' : type, fn); };
window.removeEventListener = function (type, fn) { document.removeEventListener(type === 'load' ? '__load' : type, fn); };
window.document = document;
window.location = location;

// Builds the document from the parsed page: [tag, attributes, children] for elements, a string for text.
function __build(tree) {
    (function add(parent, items) {
        items.forEach(function (item) {
            if (typeof item === 'string') {
                var t = new Node('#text', {}, parent);
                t.nodeValue = item;
                parent.childNodes.push(t);
                return;
            }
            var n = new Node(item[0], item[1], parent);
            parent.childNodes.push(n);
            parent.children.push(n);
            if (item[0] === 'TEXTAREA') { n.value = item[2].join(''); }
            add(n, item[2]);
        });
    })(document, tree);
    document.documentElement = document.getElementsByTagName('html')[0] || document;
    document.head = document.getElementsByTagName('head')[0] || document.documentElement;
    document.body = document.getElementsByTagName('body')[0] || document.documentElement;
    var title = document.getElementsByTagName('title')[0];
    document.title = title ? title.textContent.trim() : '';
    document.forms = document.getElementsByTagName('form');
    var named = function (target, name, value) {
        if (name && !Object.prototype.hasOwnProperty.call(target, name)) {
            Object.defineProperty(target, name, { value: value, writable: true, configurable: true });
        }
    };
    document.forms.forEach(function (f) {
        named(document, f.name, f);
        named(document.forms, f.name, f);
        named(document.forms, f.id, f);
        f.elements.forEach(function (e) { named(f, e.name, e); });
    });
    __all(document).forEach(function (n) {
        ['onclick', 'onsubmit', 'onload', 'onchange', 'oninput'].forEach(function (h) {
            if (n.attributes[h] !== undefined) { n[h] = new Function('event', n.attributes[h]); }
        });
    });
}

function __loaded() {
    document.readyState = 'complete';
    document.dispatchEvent(new Event('DOMContentLoaded'));
    var e = new Event('load');
    if (typeof window.onload === 'function') { window.onload(e); }
    if (document.body && typeof document.body.onload === 'function') { document.body.onload(e); }
    document.dispatchEvent(new Event('__load'));
}

function __visible(n) {
    for (var p = n; p && p !== document; p = p.parentNode) {
        if (p.hidden || (p.style && p.style.display === 'none') || p.tagName === 'HEAD' || p.tagName === 'SCRIPT' || p.tagName === 'STYLE') { return false; }
    }
    return n.type !== 'hidden';
}

// The page's text as shown: text of visible elements, one line per block.
function __page_text() {
    var lines = [];
    var line = '';
    (function walk(n) {
        if (n.nodeType === 3) { line += n.nodeValue.replace(/\s+/g, ' '); return; }
        if (!__visible(n) || n.tagName === 'TITLE' || n.tagName === 'SELECT' || n.tagName === 'TEXTAREA' || n.tagName === 'BUTTON') { return; }
        if (n._text !== null) { line += n._text; return; }
        var block = /^(P|DIV|H[1-6]|LI|TR|BR|FORM|TABLE|SECTION|HEADER|FOOTER|UL|OL|LABEL)$/.test(n.tagName);
        if (block && line.trim()) { lines.push(line.trim()); line = ''; }
        n.childNodes.forEach(walk);
        if (block && line.trim()) { lines.push(line.trim()); line = ''; }
    })(document);
    if (line.trim()) { lines.push(line.trim()); }
    return lines.join('\n');
}

var __controls_list = [];

// The elements a user can use: links, buttons and text fields.
function __controls() {
    __controls_list = __all(document).filter(function (n) {
        if (!__visible(n)) { return false; }
        return (n.tagName === 'A' && n.attributes.href !== undefined) || n.tagName === 'BUTTON' || n.tagName === 'SELECT' || n.tagName === 'TEXTAREA'
            || (n.tagName === 'INPUT' && n.type !== 'hidden') || typeof n.onclick === 'function';
    });
    return __controls_list.map(function (n) {
        var kind = n.tagName === 'A' ? 'link'
            : (n.tagName === 'BUTTON' || /^(submit|button|image|reset)$/.test(n.type)) ? 'button'
            : (n.type === 'checkbox' || n.type === 'radio') ? n.type
            : n.tagName === 'INPUT' || n.tagName === 'TEXTAREA' || n.tagName === 'SELECT' ? 'input' : 'button';
        var label = n.tagName === 'INPUT' && kind === 'button' ? n.value : n.textContent.replace(/\s+/g, ' ').trim();
        if (kind === 'input' || kind === 'checkbox' || kind === 'radio') {
            label = n.getAttribute('placeholder') || n.getAttribute('aria-label') || n.name || n.id;
        }
        return { kind: kind, label: label || n.getAttribute('title') || n.name || n.id || n.tagName.toLowerCase(), value: kind === 'input' ? __value(n) : (n.checked ? 'checked' : '') };
    });
}

function __click(i) { var n = __controls_list[i]; if (n) { n.click(); } }

function __fill(i, text) {
    var n = __controls_list[i];
    if (!n) { return; }
    if (n.tagName === 'SELECT') {
        n.options.forEach(function (o) { o.selected = (o.attributes.value !== undefined ? o.attributes.value : o.textContent.trim()) === text || o.textContent.trim() === text; });
    } else {
        n.value = text;
        n._edited = true;
    }
    n.dispatchEvent(new Event('input', { bubbles: true }));
    n.dispatchEvent(new Event('change', { bubbles: true }));
}

function XMLHttpRequest() {
    this.readyState = 0;
    this.status = 0;
    this.statusText = '';
    this.responseText = '';
    this.response = '';
    this.responseType = '';
    this.responseURL = '';
    this.withCredentials = false;
    this.onreadystatechange = null;
    this.onload = null;
    this.onerror = null;
    this.onloadend = null;
    this._headers = [];
    this._responseHeaders = {};
    this._listeners = {};
}
XMLHttpRequest.UNSENT = 0;
XMLHttpRequest.OPENED = 1;
XMLHttpRequest.DONE = 4;
XMLHttpRequest.prototype.open = function (method, url, async) {
    this._method = String(method).toUpperCase();
    this._url = __host_resolve(String(url));
    this._async = async !== false;
    this.readyState = 1;
};
XMLHttpRequest.prototype.setRequestHeader = function (name, value) { this._headers.push(String(name), String(value)); };
XMLHttpRequest.prototype.getResponseHeader = function (name) {
    var v = this._responseHeaders[String(name).toLowerCase()];
    return v === undefined ? null : v;
};
XMLHttpRequest.prototype.getAllResponseHeaders = function () {
    var h = this._responseHeaders;
    return Object.keys(h).map(function (k) { return k + ': ' + h[k]; }).join('\r\n');
};
XMLHttpRequest.prototype.addEventListener = function (type, fn) { (this._listeners[type] = this._listeners[type] || []).push(fn); };
XMLHttpRequest.prototype._fire = function (type) {
    var handler = this['on' + type];
    var e = new Event(type);
    e.target = this;
    if (typeof handler === 'function') { handler.call(this, e); }
    (this._listeners[type] || []).forEach(function (fn) { fn.call(this, e); }, this);
};
XMLHttpRequest.prototype.abort = function () { this._aborted = true; };
XMLHttpRequest.prototype.send = function (body) {
    var xhr = this;
    var done = function (json) {
        if (xhr._aborted) { return; }
        var r = JSON.parse(json);
        xhr.status = r.status;
        xhr.statusText = r.statusText;
        xhr.responseText = r.text;
        xhr.responseURL = r.url;
        xhr._responseHeaders = r.headers;
        xhr.response = r.text;
        if (xhr.responseType === 'json') {
            try { xhr.response = JSON.parse(r.text); } catch (e) { xhr.response = null; }
        }
        xhr.readyState = 4;
        xhr._fire('readystatechange');
        xhr._fire(r.status === 0 ? 'error' : 'load');
        xhr._fire('loadend');
    };
    var data = body === undefined || body === null ? null : typeof body === 'string' ? body : (typeof body === 'object' && !(body instanceof Node) ? JSON.stringify(body) : String(body));
    if (this._async) {
        __host_http(this._method, this._url, this._headers.join('\n'), data, true, done);
    } else {
        done(__host_http(this._method, this._url, this._headers.join('\n'), data, false, null));
    }
};

function fetch(url, options) {
    options = options || {};
    return new Promise(function (resolve, reject) {
        var xhr = new XMLHttpRequest();
        xhr.open(options.method || 'GET', url, true);
        var headers = options.headers || {};
        Object.keys(headers).forEach(function (k) { xhr.setRequestHeader(k, headers[k]); });
        xhr.onload = function () {
            resolve({
                ok: xhr.status >= 200 && xhr.status < 300,
                status: xhr.status,
                statusText: xhr.statusText,
                url: xhr.responseURL,
                headers: { get: function (n) { return xhr.getResponseHeader(n); } },
                text: function () { return Promise.resolve(xhr.responseText); },
                json: function () { return Promise.resolve(JSON.parse(xhr.responseText)); }
            });
        };
        xhr.onerror = function () { reject(new TypeError('Network request failed')); };
        xhr.send(options.body === undefined ? null : options.body);
    });
}
