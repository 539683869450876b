#!/usr/bin/env python3
"""Stand-in password-manager server for Remote Desktop Manager for Linux (Python 3 standard library only).

It listens on 127.0.0.1 only, on the port given on the command line, and answers the HTTP calls that the program's
credential readers and the stand-ins in stubs/ (PasswordManagerAccess, KeeperSecurity, TeamPassManagement) make, for
TeamPass, Pleasant Password Server, Keeper, Bitwarden, Kaspersky Password Manager, Zoho Vault, True Key, Sticky Password,
Dashlane and Password Manager Pro, serving the items of a small JSON file (items.json beside it by default):

    python3 stubs/PasswordManagerServer/server.py 41800 [items.json]

Each manager checks the account of its section of the file and hands out a token that its later calls must carry.
"""
import json
import os
import secrets
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

DATA = {}
TOKENS = {}
LOCK = threading.Lock()


def issue(manager):
    token = secrets.token_hex(16)
    with LOCK:
        TOKENS[token] = manager
    return token


def holds(token, manager):
    with LOCK:
        return token is not None and TOKENS.get(token) == manager


def teampass_items(section):
    for folder in section.get("folders", []):
        for item in folder.get("items", []):
            yield folder, item


def pleasant_groups(group):
    yield group
    for child in group.get("Children", []):
        yield from pleasant_groups(child)


def pleasant_public(group):
    """A folder as the REST API gives it: its credentials without their passwords."""
    return {
        "Id": group["Id"], "Name": group.get("Name", ""), "ParentId": group.get("ParentId"), "Notes": group.get("Notes"),
        "Children": [pleasant_public(c) for c in group.get("Children", [])],
        "Credentials": [{k: v for k, v in c.items() if k != "Password"} for c in group.get("Credentials", [])],
    }


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.command, self.path))

    def answer(self, status, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length).decode("utf-8") if length else ""
        if (self.headers.get("Content-Type") or "").startswith("application/x-www-form-urlencoded"):
            return {k: v[0] for k, v in urllib.parse.parse_qs(raw).items()}
        return json.loads(raw) if raw.strip() else {}

    def bearer(self):
        value = self.headers.get("Authorization") or ""
        return value.split(" ", 1)[1] if " " in value else None

    def do_GET(self):
        self.route("GET")

    def do_POST(self):
        self.route("POST")

    def route(self, method):
        url = urllib.parse.urlsplit(self.path)
        path = urllib.parse.unquote(url.path)
        query = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
        body = self.body() if method == "POST" else {}
        try:
            for prefix, handler in ROUTES:
                if path.startswith(prefix):
                    status, answer = handler(self, method, path[len(prefix):], query, body)
                    return self.answer(status, answer)
            self.answer(404, {"message": "unknown call " + path})
        except Exception as error:  # a bad request gets an error, not a dropped connection
            self.answer(500, {"message": str(error)})


def teampass(handler, method, rest, query, body):
    section = DATA.get("teampass", {})
    if query.get("apikey") != section.get("apikey"):
        return 200, [{"err": "Invalid API key"}]
    kind, _, value = rest.partition("/")
    if kind == "items":
        found = [item for _, item in teampass_items(section) if item["id"] in value.split(";")]
        return 200, found or [{"err": "No item found"}]
    if kind == "userfolders":
        return 200, [{"id": f["id"], "title": f["title"]} for f in section.get("folders", []) if value in f.get("users", [value])]
    if kind == "folder":
        return 200, [item for folder, item in teampass_items(section) if folder["id"] == value]
    return 404, [{"err": "Unknown call"}]


def pleasant_token(handler, method, rest, query, body):
    section = DATA.get("pleasant", {})
    if body.get("grant_type") != "password" or body.get("username") != section.get("username") or body.get("password") != section.get("password"):
        return 400, {"error": "invalid_grant", "error_description": "The user name or password is incorrect."}
    return 200, {"access_token": issue("pleasant"), "token_type": "bearer", "expires_in": 3600}


def pleasant(handler, method, rest, query, body):
    if not holds(handler.bearer(), "pleasant"):
        return 401, {"Message": "Authorization has been denied for this request."}
    root = DATA["pleasant"]["root"]
    parts = rest.strip("/").split("/")
    if parts == ["folders"]:
        return 200, pleasant_public(root)
    if parts == ["folders", "root"]:
        return 200, root["Id"]
    if parts[0] == "folders" and len(parts) == 2:
        group = next((g for g in pleasant_groups(root) if g["Id"].lower() == parts[1].lower()), None)
        return (200, pleasant_public(group)) if group else (404, {"Message": "Folder not found"})
    credentials = [c for g in pleasant_groups(root) for c in g.get("Credentials", [])]
    if parts == ["credentials", "favourites"]:
        return 200, [{k: v for k, v in c.items() if k != "Password"} for c in credentials if c.get("Favourite")]
    if parts[0] == "credentials" and len(parts) in (2, 3):
        credential = next((c for c in credentials if c["Id"].lower() == parts[1].lower()), None)
        if credential is None:
            return 404, {"Message": "Credential not found"}
        if len(parts) == 3 and parts[2] == "password":
            return 200, credential.get("Password", "")
        return 200, {k: v for k, v in credential.items() if k != "Password"}
    return 404, {"Message": "Unknown call"}


def keeper(handler, method, rest, query, body):
    section = DATA.get("keeper", {})
    if rest == "login":
        if body.get("username") != section.get("username") or body.get("password") != section.get("password"):
            return 401, {"result_code": "auth_failed", "message": "Invalid username or password"}
        return 200, {"sessionToken": issue("keeper")}
    if rest == "sso/login":
        if body.get("enterpriseDomain") != section.get("enterpriseDomain"):
            return 401, {"result_code": "sso_failed", "message": "Unknown enterprise domain"}
        return 200, {"sessionToken": issue("keeper")}
    if not holds(handler.bearer(), "keeper"):
        return 401, {"result_code": "session_token_expired"}
    if rest == "vault/sync_down":
        return 200, {"folders": section.get("folders", []), "records": section.get("records", [])}
    return 404, {"message": "Unknown call"}


def bitwarden_token(handler, method, rest, query, body):
    section = DATA.get("bitwarden", {})
    if body.get("username") != section.get("username") or body.get("password") != section.get("password"):
        return 400, {"error": "invalid_grant", "error_description": "Username or password is incorrect. Try again."}
    return 200, {"access_token": issue("bitwarden"), "token_type": "Bearer", "expires_in": 3600}


def bitwarden_sync(handler, method, rest, query, body):
    if not holds(handler.bearer(), "bitwarden"):
        return 401, {"message": "Unauthorized"}
    return 200, {"ciphers": DATA.get("bitwarden", {}).get("ciphers", [])}


def signed_in(manager, fields):
    """A sign-in that checks the fields of the manager's section and answers {token} or {message}."""
    def sign_in(handler, method, rest, query, body):
        section = DATA.get(manager, {})
        if any(body.get(name) != section.get(key) for name, key in fields):
            return 200, {"message": "The user name or password is incorrect."}
        answer = {"token": issue(manager)}
        if manager == "truekey":
            answer.update(deviceId=body.get("deviceId") or secrets.token_hex(8), deviceToken=body.get("deviceToken") or secrets.token_hex(8))
        return 200, answer
    return sign_in


def listing(manager, header, prefix, key):
    def read(handler, method, rest, query, body):
        value = handler.headers.get(header) or ""
        token = value[len(prefix):] if value.startswith(prefix) else None
        if not holds(token, manager):
            return 401, {"message": "Unauthorized"}
        section = DATA.get(manager, {})
        if manager == "kaspersky" and body.get("masterPassword") != section.get("masterPassword"):
            return 401, {"message": "The master password is incorrect."}
        return 200, {key: section.get(key, [])}
    return read


def pmpro(handler, method, rest, query, body):
    section = DATA.get("pmpro", {})
    if handler.headers.get("AUTHTOKEN") != section.get("authtoken"):
        return 200, {"operation": {"result": {"status": "Failed", "message": "The AUTHTOKEN is invalid."}}}
    parts = rest.strip("/").split("/")
    resources = section.get("resources", [])
    if parts == ["resources"]:
        return 200, {"operation": {"result": {"status": "Success"}, "Details": [{"RESOURCE ID": r["id"], "RESOURCE NAME": r["name"]} for r in resources]}}
    resource = next((r for r in resources if len(parts) > 1 and r["id"] == parts[1]), None)
    if resource is None or len(parts) < 3 or parts[2] != "accounts":
        return 404, {"operation": {"result": {"status": "Failed", "message": "Unknown resource"}}}
    if len(parts) == 3:
        return 200, {"operation": {"result": {"status": "Success"}, "Details": {"ACCOUNT LIST": [{"ACCOUNT ID": a["id"], "ACCOUNT NAME": a["name"]} for a in resource.get("accounts", [])]}}}
    account = next((a for a in resource.get("accounts", []) if a["id"] == parts[3]), None)
    if account is None or parts[4:] != ["password"]:
        return 404, {"operation": {"result": {"status": "Failed", "message": "Unknown account"}}}
    return 200, {"operation": {"result": {"status": "Success"}, "Details": {"PASSWORD": account["password"]}}}


def dashlane(handler, method, rest, query, body):
    section = DATA.get("dashlane", {})
    if body.get("login") != section.get("login") or body.get("password") != section.get("password") or body.get("uki") != section.get("uki"):
        return 403, {"message": "The Dashlane account or device is unknown."}
    return 200, section.get("accounts", [])


ROUTES = [
    ("/api/index.php/read/", teampass),
    ("/OAuth2/Token", pleasant_token),
    ("/api/v4/rest/", pleasant),
    ("/api/rest/", keeper),
    ("/identity/connect/token", bitwarden_token),
    ("/api/sync", bitwarden_sync),
    ("/api/login", signed_in("kaspersky", [("username", "username"), ("password", "password")])),
    ("/api/vault", listing("kaspersky", "Authorization", "Bearer ", "accounts")),
    ("/api/json/login", signed_in("zohovault", [("username", "username"), ("password", "password"), ("passphrase", "passphrase")])),
    ("/api/json/secrets", listing("zohovault", "Authorization", "Zoho-oauthtoken ", "secrets")),
    ("/session/auth", signed_in("truekey", [("username", "username"), ("password", "password")])),
    ("/data/assets", listing("truekey", "x-idToken", "", "assets")),
    ("/SPCClient/Login", signed_in("stickypassword", [("username", "username"), ("password", "password")])),
    ("/SPCClient/Accounts", listing("stickypassword", "Authorization", "Bearer ", "accounts")),
    ("/vault", dashlane),
    ("/restapi/json/v1/", pmpro),
]


def main():
    if len(sys.argv) < 2:
        sys.exit("usage: server.py PORT [items.json]")
    items = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "items.json")
    with open(items, encoding="utf-8") as f:
        DATA.update(json.load(f))
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
