// Preloaded into Azurite: gives every 204 answer a Content-Length of 0, without which Mono's
// HTTP client now and then fails on the next request of a kept-alive connection.
const http = require('http');
const writeHead = http.ServerResponse.prototype.writeHead;
http.ServerResponse.prototype.writeHead = function (statusCode, ...rest) {
  if (statusCode === 204 && !this.hasHeader('content-length')) {
    const headers = rest.find(a => a && typeof a === 'object' && !Array.isArray(a));
    if (!headers || !Object.keys(headers).some(k => k.toLowerCase() === 'content-length')) {
      this.setHeader('Content-Length', '0');
    }
  }
  return writeHead.call(this, statusCode, ...rest);
};
