#!/usr/bin/env python3
"""Stand-in for EvleDex's licence server. It always refuses: checkResult is NG for every request.

Usage: python3 stubs/license-server.py PORT
Listens on 127.0.0.1:PORT and answers GET /license/check.php with the JSON that ServiceResult reads.
Point EvleDex.exe.config's LicenseCheckUrl at http://127.0.0.1:PORT/license/check.php.
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != "/license/check.php":
            self.send_error(404)
            return
        query = {key: values[0] for key, values in parse_qs(url.query).items()}
        reply = {
            "checkResult": "NG",
            "expirationDate": "",
            "licenseNum": "0",
            "errorMsg": "ユーザー「%s」には%s（%s）のライセンスがありません。"
            % (query.get("userId", ""), query.get("applicationId", ""), query.get("itemId", "")),
        }
        body = json.dumps(reply, ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on 127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
