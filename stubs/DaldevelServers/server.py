#!/usr/bin/env python3
"""Stand-in for the maker's Daldevel Server (Remote Desktop Manager Server) web API, for tests and trials on this machine.

It is not the real server: it answers exactly the calls that RDMSWebApiClient makes (sign-in with an optional two
factor code "sent by e-mail", that is written to the data file's outbox and to standard output; repositories; entries
kept as the client's XML; users and their passwords; roles (user groups) and their members; security groups and the
users' rights on them; the data source settings (licences among them), whose AllowOfflineMode (true unless
the file says otherwise) lets the users go offline), listens on 127.0.0.1 only and keeps its data in one small JSON file.

    python3 stubs/DaldevelServers/server.py server PORT DATA.json

On first start with a missing data file it creates the administrator "admin" (password "admin") and the repository
"Default" (the client's default repository ID, all zeros).
"""
import json
import os
import random
import re
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

DEFAULT_REPOSITORY = "00000000-0000-0000-0000-000000000000"
LOCK = threading.Lock()


class Store:
    """The data file: read on each call, written after each change."""

    def __init__(self, path):
        self.path = path
        if not os.path.exists(path):
            self.save({
                "users": [{"ID": str(uuid.uuid4()), "Name": "admin", "Password": "admin", "IsAdministrator": True,
                           "TwoFactor": None, "Xml": None}],
                "repositories": [{"ID": DEFAULT_REPOSITORY, "Name": "Default", "Description": ""}],
                "entries": {},
                "sessions": {},
                "outbox": [],
            })

    def load(self):
        with open(self.path, encoding="utf-8") as f:
            data = json.load(f)
        for key, empty in (("users", []), ("repositories", []), ("entries", {}), ("sessions", {}), ("outbox", []),
                           ("settings", {"AllowOfflineMode": True, "Xml": None}), ("roles", []), ("groups", [])):
            data.setdefault(key, empty)
        return data

    def save(self, data):
        tmp = self.path + ".tmp"
        with open(tmp, "w", encoding="utf-8") as f:
            json.dump(data, f, indent=1)
        os.replace(tmp, self.path)


class Refused(Exception):
    def __init__(self, status):
        super().__init__(status)
        self.status = status


def user_by_id(data, user_id):
    return next((u for u in data["users"] if u["ID"].lower() == (user_id or "").lower()), None)


def public_user(user):
    return {"ID": user["ID"], "Name": user["Name"], "IsAdministrator": user["IsAdministrator"], "Xml": user.get("Xml")}


def by_id(items, item_id):
    return next((i for i in items if i["ID"].lower() == (item_id or "").lower()), None)


def save_item(items, body, fields):
    """Adds or updates the role or security group of the body; answers the SaveDataRowResult."""
    name = (body.get("Name") or "").strip()
    item = by_id(items, body.get("ID"))
    if not name or any(i["Name"].lower() == name.lower() and i is not item for i in items):
        return False, "Error"
    result = "Updated"
    if item is None:
        item = {"ID": body["ID"]}
        items.append(item)
        result = "Added"
    item.update({f: bool(body.get(f)) if f == "IsAdministrator" else body.get(f) for f in fields})
    item["Name"] = name
    return True, result


def send_code(data, token):
    session = data["sessions"][token]
    session["Code"] = "%06d" % random.randint(0, 999999)
    user = user_by_id(data, session["User"])
    data["outbox"].append({"To": user["Name"], "Code": session["Code"]})
    print("two factor code for %s: %s" % (user["Name"], session["Code"]), flush=True)


def rdms(data, path, body, token):
    """The Daldevel Server calls; answers (changed, result)."""
    if path == "api/authentication/azuread":
        return False, False
    if path == "api/login":
        user = next((u for u in data["users"] if u["Name"].lower() == (body.get("UserName") or "").lower()), None)
        if user is None or user["Password"] != body.get("Password"):
            return False, {"Result": "Failed"}
        token = uuid.uuid4().hex
        data["sessions"][token] = {"User": user["ID"], "Validated": not user.get("TwoFactor")}
        if user.get("TwoFactor"):
            send_code(data, token)
            return True, {"Result": "TwoFactorRequired", "Token": token,
                          "TwoFactor": {"AuthenticationType": user["TwoFactor"], "AccountName": user["Name"]}}
        return True, {"Result": "Succeed", "Token": token}

    session = data["sessions"].get(token or "")
    if session is None:
        raise Refused(401)
    if path == "api/security/send2facode":
        if session["Validated"]:
            return False, False
        send_code(data, token)
        return True, True
    if path == "api/security/validate2fa":
        ok = not session["Validated"] and session.get("Code") and body.get("ValidationCode") == session["Code"]
        if ok:
            session["Validated"] = True
            session.pop("Code", None)
        return bool(ok), bool(ok)
    if not session["Validated"]:
        raise Refused(401)

    me = user_by_id(data, session["User"])
    if me is None:
        raise Refused(401)
    if path == "api/logout":
        del data["sessions"][token]
        return True, True
    if path == "api/repositories":
        return False, data["repositories"]
    match = re.fullmatch(r"api/repository/([0-9a-fA-F-]{36})/(connections|connection/save|connection/([0-9a-fA-F-]{36})/delete)", path)
    if match:
        repository = match.group(1).lower()
        if not any(r["ID"].lower() == repository for r in data["repositories"]):
            raise Refused(404)
        entries = data["entries"].setdefault(repository, {})
        if match.group(2) == "connections":
            return False, list(entries.values())
        if match.group(2) == "connection/save":
            entries[body["ID"].lower()] = body["Data"]
            return True, True
        return True, entries.pop(match.group(3).lower(), None) is not None
    if path == "api/security/me":
        return False, public_user(me)
    if path == "api/datasource/settings":
        return False, data["settings"]
    if path == "api/security/changepassword":
        if not body.get("NewPassword") or me["Password"] != body.get("OldPassword"):
            return False, False
        me["Password"] = body["NewPassword"]
        return True, True
    if not me["IsAdministrator"]:
        raise Refused(403)
    if path == "api/datasource/settings/save":
        data["settings"]["Xml"] = body.get("Xml")
        return True, True
    if path == "api/security/users":
        return False, [public_user(u) for u in data["users"]]
    if path == "api/security/user/save":
        user = user_by_id(data, body.get("ID"))
        name = (body.get("Name") or "").strip()
        if not name or any(u["Name"].lower() == name.lower() and u is not user for u in data["users"]):
            return False, False
        if user is None:
            if body.get("IsUpdate") or not body.get("Password"):
                return False, False
            user = {"ID": body["ID"], "TwoFactor": None}
            data["users"].append(user)
        user.update({"Name": name, "IsAdministrator": bool(body.get("IsAdministrator")), "Xml": body.get("Xml"),
                     "Groups": body.get("Groups") or []})
        if body.get("Password"):
            user["Password"] = body["Password"]
        return True, True
    match = re.fullmatch(r"api/security/user/([0-9a-fA-F-]{36})/groups", path)
    if match:
        item = user_by_id(data, match.group(1)) or by_id(data["roles"], match.group(1))
        return False, (item or {}).get("Groups") or []
    if path == "api/security/roles":
        return False, data["roles"]
    if path == "api/security/role/save":
        return save_item(data["roles"], body, ("IsAdministrator", "Xml", "Groups"))
    match = re.fullmatch(r"api/security/role/([0-9a-fA-F-]{36})/(delete|members)", path)
    if match:
        role = by_id(data["roles"], match.group(1))
        if role is None:
            return False, False
        if match.group(2) == "delete":
            data["roles"].remove(role)
        else:
            role["Members"] = [m for m in body.get("Members") or [] if user_by_id(data, m)]
        return True, True
    if path == "api/security/groups":
        return False, [{"ID": g["ID"], "Name": g["Name"], "Description": g.get("Description") or ""} for g in data["groups"]]
    if path == "api/security/group/save":
        return save_item(data["groups"], body, ("Description",))
    match = re.fullmatch(r"api/security/group/([0-9a-fA-F-]{36})/(delete|assignments|assignments/save)", path)
    if match:
        group = by_id(data["groups"], match.group(1))
        if group is None:
            return False, False if match.group(2) != "assignments" else []
        if match.group(2) == "assignments":
            return False, group.get("Assignments") or []
        if match.group(2) == "delete":
            data["groups"].remove(group)
            for item in data["users"] + data["roles"]:
                item["Groups"] = [g for g in item.get("Groups") or [] if g.lower() != group["ID"].lower()]
        else:
            group["Assignments"] = [a for a in body.get("Assignments") or [] if user_by_id(data, a.get("UserId"))]
        return True, True
    match = re.fullmatch(r"api/security/user/([0-9a-fA-F-]{36})/delete", path)
    if match:
        user = user_by_id(data, match.group(1))
        if user is None or user is me:
            return False, False
        data["users"].remove(user)
        for role in data["roles"]:
            role["Members"] = [m for m in role.get("Members") or [] if m.lower() != user["ID"].lower()]
        data["sessions"] = {t: s for t, s in data["sessions"].items() if s["User"] != user["ID"]}
        return True, True
    raise Refused(404)


class Handler(BaseHTTPRequestHandler):
    store = None
    calls = None

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        try:
            body = json.loads(raw.decode("utf-8")) if raw else {}
        except ValueError:
            return self.answer(400, None)
        auth = self.headers.get("Authorization") or ""
        token = auth[7:] if auth.startswith("Bearer ") else None
        path = self.path.lstrip("/")
        try:
            with LOCK:
                data = self.store.load()
                changed, result = self.calls(data, path, body if isinstance(body, dict) else {}, token)
                if changed:
                    self.store.save(data)
        except Refused as e:
            return self.answer(e.status, None)
        self.answer(200, result)

    def answer(self, status, result):
        payload = json.dumps(result).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def log_message(self, format, *args):
        sys.stderr.write("%s\n" % (format % args))


MODES = {"server": rdms}


def main():
    if len(sys.argv) != 4 or sys.argv[1] not in MODES:
        sys.exit("usage: server.py {%s} PORT DATA.json" % "|".join(MODES))
    Handler.calls = staticmethod(MODES[sys.argv[1]])
    Handler.store = Store(sys.argv[3])
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
    print("listening on http://127.0.0.1:%d/" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
