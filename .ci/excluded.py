#!/usr/bin/env python3
"""Recompute src/Excluded.props: try every excluded file again, keep out those that still fail.
Usage: excl.py [--check]   (from the project root). Prints files that compiled before and fail now."""
import re, subprocess, sys, os, html
PROPS = "src/Excluded.props"
ERR = re.compile(r"^(.*?)\((\d+),(\d+)\): error (CS\d+): (.*?) \[")
LIBS = [("UnityEngine.UI", "uGUI stand-in"), ("EventSystems", "uGUI stand-in"), ("UnityEngine.Purchasing", "billing stand-in"),
        ("UnityEngine", "UnityEngine stand-in"), ("Zenject", "Zenject stand-in"), ("ModestTree", "Zenject stand-in"),
        ("DG", "DOTween stand-in"), ("DOTween", "DOTween stand-in"), ("TMPro", "TextMeshPro stand-in"), ("Spine", "Spine stand-in"),
        ("EnhancedScroller", "EnhancedScroller stand-in"), ("SocketIO", "socket.io stand-in"), ("JSONObject", "socket.io stand-in"),
        ("Facebook", "Facebook stand-in"), ("GameAnalytics", "GameAnalytics stand-in"), ("Zendesk", "Zendesk stand-in"),
        ("ZDK", "Zendesk stand-in"), ("Newtonsoft", "Newtonsoft.Json"), ("JetBrains", "JetBrains.Annotations"),
        ("WebSocketSharp", "WebSocketSharp"), ("Fabric", "Fabric stand-in"), ("UiParticles", "UiParticles stand-in"),
        ("SimpleAndroidNotifications", "notifications stand-in"), ("Opencoding", "debug console stand-in"),
        ("GestureRecognizer", "GestureRecognizer stand-in")]

def read():
    out = {}
    if os.path.exists(PROPS):
        for m in re.finditer(r'<Compile Remove="([^"]+)" />\s*<!-- (.*?) -->', open(PROPS).read()):
            out[m.group(1)] = html.unescape(m.group(2))
    return out

def write(ex):
    lines = ['<Project>', '  <!-- First-commit files that do not compile yet, each with its reason. Remove lines; never add one back. -->', '  <ItemGroup>']
    for p in sorted(ex):
        r = ex[p].replace("--", "-")
        lines.append(f'    <Compile Remove="{p}" /> <!-- {r} -->')
    lines += ['  </ItemGroup>', '</Project>', '']
    open(PROPS, "w").write("\n".join(lines))

def build():
    r = subprocess.run(["dotnet", "build", "src/Game.csproj", "--no-restore", "-clp:NoSummary", "-v:q", "-nologo"], capture_output=True, text=True)
    errs = {}
    for line in r.stdout.splitlines():
        m = ERR.match(line.strip())
        if m:
            path = os.path.relpath(m.group(1), "src")
            errs.setdefault(path, []).append((m.group(4), m.group(5)))
    return errs, r.stdout

import glob
NOTES = "../shared/notes/external-api.md"
LIBTYPES = {}
for full in re.findall(r"^- `([A-Za-z0-9_.]+?)(?:<[^`]*>)?` \(", open(NOTES).read(), re.M):
    LIBTYPES.setdefault(full.split(".")[-1], full)
DECLARED = set()
for f in glob.glob("src/**/*.cs", recursive=True):
    DECLARED.update(re.findall(r"\b(?:class|struct|interface|enum|delegate [\w<>\[\],]+)\s+(\w+)", open(f, errors="ignore").read()))

def reason(errs):
    needs = []
    for code, msg in errs:
        for n in re.findall(r"'([^']+)'", msg)[:1]:
            if code in ("CS0246", "CS0103") and n in LIBTYPES and n not in DECLARED:
                errs = errs + [(code, f"'{LIBTYPES[n]}'")]
    for code, msg in errs:
        names = re.findall(r"'([^']+)'", msg)
        for n in names:
            for key, lib in LIBS:
                if re.search(r"\b" + re.escape(key) + r"\b", n) and lib not in needs:
                    needs.append(lib)
    if needs:
        return "needs the " + ", the ".join(needs[:3])
    code, msg = errs[0]
    msg = msg.split(" (are you missing")[0]
    n = (re.findall(r"'([^'<]+)", msg) or [""])[0]
    if code in ("CS0246", "CS0234") and n:
        return f"needs {n}, " + ("declared in an excluded file" if n in DECLARED else "a missing project type or namespace")
    return f"{code}: {msg}"[:160]

FIRST = set(p[len("src/"):] for p in subprocess.run(["git", "ls-tree", "-r", "--name-only", subprocess.run(
    ["git", "rev-list", "--max-parents=0", "HEAD"], capture_output=True, text=True).stdout.split()[0], "src/"], capture_output=True, text=True).stdout.split())

def main():
    before = read()
    ex = {} if "--all" not in sys.argv else {}
    if not before and not os.path.exists(PROPS + ".init"):
        pass
    ex = {}
    write(ex)
    while True:
        errs, out = build()
        stubs = [p for p in errs if p.startswith("..")]
        if stubs:
            print(out[-3000:]); sys.exit("errors in the stand-ins: " + ", ".join(stubs))
        new = {p: e for p, e in errs.items() if p not in ex}
        if not errs:
            break
        if not new:
            print(out[-3000:]); sys.exit("errors in excluded files?")
        for p, e in new.items():
            ex[p] = reason(e) if p in FIRST else "added file; " + reason(e)
        write(ex)
        print(f"excluded {len(ex)}", flush=True)
    regress = [p for p in ex if p not in before and before]
    if regress:
        print("COMPILED BEFORE, FAILS NOW:", *regress, sep="\n  ")
    print(f"{len(ex)} excluded; {len(before) - len([p for p in before if p in ex])} newly compiled")

main()
