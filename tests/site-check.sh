#!/usr/bin/env bash
# Checks the started site (./start.sh): each page answers with the text that it shows.
set -u
site=${1:-http://127.0.0.1:8080}
passed=0 failed=0

# expect TEXT BODY: BODY holds TEXT; expect ! TEXT BODY: it doesn't.
expect() {
    local not=
    [ "$1" = "!" ] && { not=1; shift; }
    case "$2" in *"$1"*) found=1 ;; *) found= ;; esac
    if [ "$found" != "$not" ]; then passed=$((passed + 1)); else echo "FAIL: ${not:+unwanted }'$1'"; failed=$((failed + 1)); fi
}

page=$(curl -s -m 60 "$site/")
expect '<a href="/Converter/TableToModel">Table to Model</a>' "$page"
expect '<a href="/Converter/ModelToTable">Model to Table</a>' "$page"
expect "Your application description page." "$(curl -s -m 60 "$site/Home/About")"
expect "Contact me using below..." "$(curl -s -m 60 "$site/Home/Contact")"

page=$(curl -s -m 60 "$site/Converter/TableToModel")
expect 'checked="checked" id="StringLengthAttribute"' "$page"
expect 'checked="checked" id="WithNewLine"' "$page"
expect 'checked="checked" id="DisplayAttribute"' "$(curl -s -m 60 "$site/Converter/ModelToTable")"

page=$(curl -s -m 60 --data-urlencode "Input=$(printf 'Id\tint\tUnchecked\r\nFirstName\tnvarchar(50)\tChecked\r\n')" \
    -d DisplayAttribute=true -d StringLengthAttribute=true "$site/Converter/TableToModel")
expect '[StringLength(50, ErrorMessage = &quot;Maximum length is {1}&quot;)]' "$page"
expect 'public string FirstName { get; set; }' "$page"

page=$(curl -s -m 60 --data-urlencode "Input=$(printf '[Table("Orders")]\npublic class Order\n{\n[Key]\npublic int Id { get; set; }\npublic virtual ICollection<OrderLine> Lines { get; set; }\n}')" \
    -d DisplayAttribute=true "$site/Converter/ModelToTable")
expect 'CREATE TABLE Orders' "$page"
expect 'Id int not null IDENTITY(1,1) PRIMARY KEY,' "$page"

page=$(curl -s -m 60 -d Input= "$site/Converter/ModelToTable")
expect 'Table Coloumn is Required' "$page"
expect 'Enter Class or Entity Model Properties' "$page"

page=$(curl -s -m 60 --data-urlencode "Input=<b>Id</b>" "$site/Converter/TableToModel")
expect 'An error occurred while processing your request.' "$page"
expect ! 'Exception' "$page"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
