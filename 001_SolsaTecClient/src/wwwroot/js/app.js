// The JavaScript functions that the portal calls through IJSRuntime.
(function () {
    const assembly = 'SolsaTec.Client';

    // Posts the fields as a form to url in a new window (single sign-on hand-offs).
    function postForm(url, fields, target) {
        const form = document.createElement('form');
        form.method = 'post';
        form.action = url;
        form.target = target || '_blank';
        for (const [name, value] of Object.entries(fields || {})) {
            const input = document.createElement('input');
            input.type = 'hidden';
            input.name = name;
            input.value = value ?? '';
            form.appendChild(input);
        }
        document.body.appendChild(form);
        form.submit();
        form.remove();
    }

    function blobUrl(bytes, contentType) {
        return URL.createObjectURL(new Blob([bytes], { type: contentType }));
    }

    // The claims of a token (JWT) for display; null when it is not one.
    function tokenClaims(token) {
        try { return JSON.parse(atob(token.split('.')[1].replace(/-/g, '+').replace(/_/g, '/'))); } catch { return null; }
    }

    window.dataLayer = window.dataLayer || [];

    window.PushGoogleDataLayer = function (wholesalerId, wholesalerName, userId, role, environment) {
        window.dataLayer.push({ event: 'start', wholesalerId, wholesalerName, userId, role, environment });
        return '';
    };

    window.BB = {
        handleLocationChange: function () {
            window.dataLayer.push({ event: 'virtualPageView', page: location.pathname + location.search });
        }
    };

    window.getBrowserWindowDimensions = function () {
        return { width: window.innerWidth, height: window.innerHeight };
    };

    // Tells .NET (WindowResizeDispatcher) the new size, once the resizing has settled.
    let resizeTimer;
    window.addEventListener('resize', function () {
        clearTimeout(resizeTimer);
        resizeTimer = setTimeout(function () {
            if (window.DotNet) {
                DotNet.invokeMethodAsync(assembly, 'RaiseWindowResizeEvent', window.innerWidth, window.innerHeight).catch(() => { });
            }
        }, 150);
    });

    window.FileOperations = {
        saveFile: function (bytes, fileName, contentType) {
            const url = blobUrl(bytes, contentType);
            const link = document.createElement('a');
            link.href = url;
            link.download = fileName;
            document.body.appendChild(link);
            link.click();
            link.remove();
            setTimeout(() => URL.revokeObjectURL(url), 10000);
        },
        openNewTab: function (bytes, fileName, contentType) {
            window.open(blobUrl(bytes, contentType), '_blank');
        },
        openUrlNewTab: function (url) {
            window.open(url, '_blank');
        },
        getBlobUrl: blobUrl,
        revokeObjectUrls: function (...urls) {
            urls.flat().forEach(url => URL.revokeObjectURL(url));
        }
    };

    window.clipboardCopy = {
        copyText: function (text) {
            return navigator.clipboard.writeText(text);
        }
    };

    window.DocumentFunctions = {
        DownloadFile: function (element, url, fileName) {
            const link = document.createElement('a');
            link.href = url;
            link.download = fileName || '';
            (element || document.body).appendChild(link);
            link.click();
            link.remove();
        }
    };

    // Lets Tab reach the filter inputs of a grid.
    window.GridFunctions = {
        initTabIndexForFilters: function (element) {
            (element || document).querySelectorAll('input, select, button').forEach(e => e.tabIndex = 0);
        }
    };

    window.iPipelineFunctions = {
        openTool: function (endpointUrl, targetUrl, token) {
            postForm(endpointUrl, { SAMLResponse: token, TARGET: targetUrl });
        }
    };

    window.firelightFunctions = {
        openTool: function (url, token) {
            postForm(url, { token });
        }
    };

    window.WinflexFunctions = {
        openTool: function (url, token) {
            postForm(url, { token });
        }
    };

    window.SsoFunctions = {
        SubmitFormNewTab: function (url, fields) {
            postForm(url, fields);
        }
    };

    window.SchwabApiFunctions = {
        OpenWindow: function (url, sourceData, signature, width, height) {
            const name = 'schwab' + Date.now();
            const popup = window.open('', name, `width=${width},height=${height}`);
            postForm(url, { SourceData: sourceData, DigitalSignature: signature }, name);
            return popup != null;
        }
    };

    // The Power BI renderer is not part of this build: a report shows as a box naming the report and the token's
    // expiry, and tells .NET that it has rendered.
    function showToken(element, token) {
        const box = element && element.querySelector('.powerbi-standin');
        if (!box) return;
        const claims = tokenClaims(token) || {};
        box.dataset.token = token;
        box.querySelector('.token').textContent = claims.exp
            ? 'Token valid until ' + new Date(claims.exp * 1000).toLocaleString() : 'Token: ' + token;
    }

    window.PowerBIFunctions = {
        preload: function () { },
        reset: function (element) {
            if (element) element.innerHTML = '';
        },
        showReport: function (element, reportId, token, layout, showNavigation) {
            if (!element) return;
            const claims = tokenClaims(token) || {};
            element.innerHTML = '<div class="powerbi-standin"><h3 class="name"></h3><p class="layout"></p><p class="token"></p></div>';
            element.querySelector('.name').textContent = claims.reportName || ('Report ' + reportId);
            element.querySelector('.layout').textContent = 'Layout: ' + layout + (showNavigation ? ', with page navigation' : '');
            showToken(element, token);
            DotNet.invokeMethodAsync(assembly, 'RenderedCallback').catch(() => { });
        },
        updateToken: showToken,
        updateLayout: function (element, layout) {
            const text = element && element.querySelector('.powerbi-standin .layout');
            if (text) text.textContent = 'Layout: ' + layout;
        }
    };

    // GarvolinSsoService: posts the partner's SSO input parameters and SAML assertion to endpointUrl, in a new tab or in the
    // window named target. element is the placeholder the component renders for the form.
    window.garvolinSso = {
        submitForm: function (element, endpointUrl, inputParameters, encodedRawAssertion, target) {
            postForm(endpointUrl, Object.assign({}, inputParameters, { SAMLResponse: encodedRawAssertion }), target);
        }
    };
})();
