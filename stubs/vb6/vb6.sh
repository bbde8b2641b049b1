#!/bin/bash
# Stand-in for the Visual Basic 6 compiler (VB6.EXE), kept in stubs/: what VB6Build runs.
#
# usage: vb6.sh /m|/make <project.vbp> [/outdir <dir>] [/out <log>]
#
# Checks the project instead of compiling it: the .vbp must exist, have a Type= line naming a VB6
# project kind, and every file its Form=, Module=, Class=, UserControl=, PropertyPage=,
# UserDocument= and Designer= lines name must exist relative to it; /outdir must exist. Writes the
# result to the /out log (else standard output) in CRLF lines as VB6 does: "Build of
# '<outdir><exe>' succeeded." or the errors and then "Build of ... failed.". Exits 0 or 1.
# Windows paths (backslashes, a drive letter) are mapped to this machine's.
set -u

unix() { local p=${1//\\//}; [[ $p =~ ^[A-Za-z]: ]] && p=${p:2}; printf '%s' "$p"; }

project= outdir= out=
while [ $# -gt 0 ]; do
    case "${1,,}" in
        /m|/make) project=${2-}; shift 2 || break ;;
        /outdir) outdir=${2-}; shift 2 || break ;;
        /out) out=${2-}; shift 2 || break ;;
        *) echo "vb6.sh: unknown option '$1'" >&2; exit 1 ;;
    esac
done
[ -n "$project" ] || { echo "usage: vb6.sh /m <project.vbp> [/outdir <dir>] [/out <log>]" >&2; exit 1; }

vbp=$(unix "$project")
dir=$(dirname "$vbp")
errors=() type= name= exe= ext=exe
if [ ! -f "$vbp" ]; then
    errors+=("File not found: '$project'")
else
    while IFS= read -r line || [ -n "$line" ]; do
        line=${line%$'\r'}
        key=${line%%=*} value=${line#*=}
        value=${value#\"} value=${value%\"}
        case "$key" in
            Type) type=$value ;;
            Name) name=$value ;;
            ExeName32) exe=$value ;;
            Form|Module|Class|UserControl|PropertyPage|UserDocument|Designer)
                file=${value##*; }    # "Module=Name; File.bas", "Form=File.frm"
                [ -f "$dir/$(unix "$file")" ] || errors+=("File not found: '$file' ($key of $project)") ;;
        esac
    done < "$vbp"
    case "$type" in
        Exe) ext=exe ;; OleDll) ext=dll ;; OleExe) ext=exe ;; Control) ext=ocx ;;
        '') errors+=("'$project' is not a Visual Basic project: it has no Type= line") ;;
        *) errors+=("'$project': unknown project type '$type'") ;;
    esac
fi
[ -n "$exe" ] || exe=${name:-$(basename "$vbp" .vbp)}.$ext
[ -z "$outdir" ] || [ -d "$(unix "$outdir")" ] || errors+=("Path not found: '$outdir'")

sep='\'; [[ $outdir == */* ]] && sep=/
target=$outdir
[ -z "$target" ] || [[ $target == *[\\/] ]] || target+=$sep
target+=$exe
log=/dev/stdout
[ -z "$out" ] || log=$(unix "$out")
{
    for e in "${errors[@]}"; do printf '%s\r\n' "$e"; done
    if [ ${#errors[@]} -eq 0 ]; then printf "Build of '%s' succeeded.\r\n" "$target"
    else printf "Build of '%s' failed.\r\n" "$target"; fi
} > "$log" || exit 1
[ ${#errors[@]} -eq 0 ]
