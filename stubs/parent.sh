#!/usr/bin/env bash
# Stand-in for the parent program that drives RZYoutubeService.exe: it writes cmdtype.xml, creates the command's
# shared memory (/dev/shm/NAME, 16 zero bytes), starts the exe, sets Stopped when asked, waits, prints the flags.
# Usage: stubs/parent.sh CMDTYPE [stop]    The exe's folder is APP_DIR (default src/bin/Debug/net48);
# the other command files are the caller's to place in APP_DIR/YoutubeCmdInfo/.
set -euo pipefail
cmd=${1:?usage: stubs/parent.sh CMDTYPE [stop]}
app=${APP_DIR:-$(cd "$(dirname "$0")/.." && pwd)/src/bin/Debug/net48}
case $cmd in
  getuserprofile) map=RZYoutubeLoginFileMappingObject ;;
  uploadlogincmd) map=RZYouUploadLoginFileMappingObject ;;
  uploadvideocmd) map=RZYoutubeUploadFileMappingObject ;;
  freshuploadvideocmd|getfavoritevideoscmd|getfriendsofuser) map=RZYoutubeMFreshFileMappingObject ;;
  deletevideocmd|modifyvideocmd|addfavoritevideocmd|deletefavoritevideocmd) map=RZYoutubeManagerVideoFileMappingObject ;;
  getadvideoinfocmd) map=RZYoutubeAdVideoFileMappingObject ;;
  *) echo "unknown command: $cmd" >&2; exit 2 ;;
esac
mkdir -p "$app/YoutubeCmdInfo" "$app/YoutubeVideoXmlInfo"
echo "<youtubecmd><cmdtype>$cmd</cmdtype></youtubecmd>" > "$app/YoutubeCmdInfo/cmdtype.xml"
shm=/dev/shm/$map
head -c 16 /dev/zero > "$shm"
run=(mono "$app/RZYoutubeService.exe")
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a "${run[@]}")
MONO_IOMAP=all "${run[@]}" &
pid=$!
[ "${2:-}" != stop ] || printf '\001' | dd of="$shm" bs=1 count=1 conv=notrunc status=none
wait "$pid" || true
read -r stopped finished error < <(od -An -tu1 -N3 "$shm")
line="Stopped=$stopped Finished=$finished Error=$error"
[ "$map" != RZYoutubeUploadFileMappingObject ] || line+=" Index=$(od -An -td4 -j8 -N4 "$shm" | tr -d ' ')"
echo "$line"
rm -f "$shm"
